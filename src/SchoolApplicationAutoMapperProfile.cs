using System;
using AutoMapper;
using Volo.Abp.Identity;
using Volo.CmsKit.Tags;
using Zaltavan.School.Ages;
using Zaltavan.School.Attachments;
using Zaltavan.School.SchoolGrades;
using Zaltavan.School.Tags;
using Zaltavan.School.Contacts;
using Zaltavan.School.Follows;
using Zaltavan.School.Referrals;
using Zaltavan.School.Salaries;
using Zaltavan.School.Shared;
using Zaltavan.School.Staffs;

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
        CreateMap<ContactWay, ContactWayDto>();
        CreateMap<ContactWayCreateDto, ContactWay>();
        CreateMap<ContactWayUpdateDto, ContactWay>();
        CreateMap<FollowStatus, FollowStatusDto>();
        CreateMap<FollowStatusCreateDto, FollowStatus>();
        CreateMap<FollowStatusUpdateDto, FollowStatus>();
        CreateMap<FollowUpWay, FollowUpWayDto>();
        CreateMap<FollowUpWayCreateDto, FollowUpWay>();
        CreateMap<FollowUpWayUpdateDto, FollowUpWay>();
        CreateMap<ReferralCategory, ReferralCategoryDto>();
        CreateMap<ReferralCategoryCreateDto, ReferralCategory>();
        CreateMap<ReferralCategoryUpdateDto, ReferralCategory>();
        CreateMap<Job, JobDto>();
        CreateMap<JobCreateDto, Job>();
        CreateMap<JobUpdateDto, Job>();
        CreateMap<Job, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.Name));
        CreateMap<Staff, StaffDto>();
        CreateMap<StaffCreateDto, Staff>();
        CreateMap<StaffUpdateDto, Staff>();
        CreateMap<StaffWithNavigationProperties, StaffWithNavigationPropertiesDto>();
        CreateMap<IdentityUser, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.UserName));
        CreateMap<PayUnitCategory, PayUnitCategoryDto>();
        CreateMap<PayUnitCategoryCreateDto, PayUnitCategory>();
        CreateMap<PayUnitCategoryUpdateDto, PayUnitCategory>();
    }
}
