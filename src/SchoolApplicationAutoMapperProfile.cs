using AutoMapper;
using Volo.CmsKit.Tags;
using Zaltavan.School.Ages;
using Zaltavan.School.Attachments;
using Zaltavan.School.SchoolGrades;
using Zaltavan.School.Tags;

namespace Zaltavan.School;

public class SchoolApplicationAutoMapperProfile : Profile
{
    public SchoolApplicationAutoMapperProfile()
    {
        CreateMap<Age, AgeDto>();
        CreateMap<SchoolGrade, SchoolGradeDto>();
        CreateMap<Attachment, AttachmentDto>();
        CreateMap<Attachment, AttachmentExcelDto>();
        CreateMap<Tag, TagDto>();
    }
}
