using AutoMapper;
using Zaltavan.School.Ages;
using Zaltavan.School.SchoolGrades;

namespace Zaltavan.School;

public class SchoolApplicationAutoMapperProfile : Profile
{
    public SchoolApplicationAutoMapperProfile()
    {
        CreateMap<Age, AgeDto>();
        CreateMap<SchoolGrade, SchoolGradeDto>();
    }
}
