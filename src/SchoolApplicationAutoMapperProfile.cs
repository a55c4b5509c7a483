using System;
using AutoMapper;
using Volo.Abp.Identity;
using Volo.CmsKit.Tags;
using Zaltavan.FM.FiscalYears;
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
using Zaltavan.School.Buildings;
using Zaltavan.School.Classes;
using Zaltavan.School.Grades;
using Zaltavan.School.Schools;
using Zaltavan.School.Shared;
using Zaltavan.School.Terms;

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

        CreateMap<Grade, GradeDto>();
        CreateMap<GradeCreateDto, Grade>();
        CreateMap<GradeUpdateDto, Grade>();

        CreateMap<TermMeasureUnit, TermMeasureUnitDto>();
        CreateMap<TermMeasureUnitCreateDto, TermMeasureUnit>();
        CreateMap<TermMeasureUnitUpdateDto, TermMeasureUnit>();
        CreateMap<TermMeasureUnit, LookupDto<Guid?>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.Name));

        CreateMap<Term, TermDto>();
        CreateMap<TermCreateDto, Term>();
        CreateMap<TermUpdateDto, Term>();
        CreateMap<TermWithNavigationProperties, TermWithNavigationPropertiesDto>();

        CreateMap<SchoolUnit, SchoolUnitDto>();
        CreateMap<SchoolUnitCreateDto, SchoolUnit>();
        CreateMap<SchoolUnitUpdateDto, SchoolUnit>();

        CreateMap<ClassCategory, ClassCategoryDto>();
        CreateMap<ClassCategoryCreateDto, ClassCategory>();
        CreateMap<ClassCategoryUpdateDto, ClassCategory>();
        CreateMap<ClassCategory, LookupDto<Guid>>();

        CreateMap<Class, ClassDto>();
        CreateMap<ClassCreateDto, Class>();
        CreateMap<ClassUpdateDto, Class>();
        CreateMap<ClassWithNavigationProperties, ClassWithNavigationPropertiesDto>();

        CreateMap<Building, BuildingDto>();
        CreateMap<BuildingCreateDto, Building>();
        CreateMap<BuildingUpdateDto, Building>();

        CreateMap<PayUnitCategory, LookupDto<Guid?>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.Name));
        CreateMap<PayUnit, PayUnitDto>();
        CreateMap<PayUnitCreateDto, PayUnit>();
        CreateMap<PayUnitUpdateDto, PayUnit>();
        CreateMap<PayUnitWithNavigationProperties, PayUnitWithNavigationPropertiesDto>();
        CreateMap<PayUnit, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.Name));

        CreateMap<PayStructure, PayStructureDto>();
        CreateMap<PayStructureCreateDto, PayStructure>();
        CreateMap<PayStructureUpdateDto, PayStructure>();
        CreateMap<PayStructure, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.Name));

        CreateMap<PayStructurePayUnit, PayStructurePayUnitDto>();
        CreateMap<PayStructurePayUnitCreateDto, PayStructurePayUnit>();
        CreateMap<PayStructurePayUnitUpdateDto, PayStructurePayUnit>();
        CreateMap<PayStructurePayUnitWithNavigationProperties, PayStructurePayUnitWithNavigationPropertiesDto>();

        CreateMap<Salary, SalaryDto>();
        CreateMap<SalaryCreateDto, Salary>();
        CreateMap<SalaryUpdateDto, Salary>();
        CreateMap<SalaryWithNavigationProperties, SalaryWithNavigationPropertiesDto>();
        CreateMap<Salary, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.Name));
        CreateMap<Staff, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.FullName));

        CreateMap<PayItem, PayItemDto>();
        CreateMap<PayItemCreateDto, PayItem>();
        CreateMap<PayItemUpdateDto, PayItem>();
        CreateMap<PayItemWithNavigationProperties, PayItemWithNavigationPropertiesDto>();

        CreateMap<StaffPayStructure, StaffPayStructureDto>();
        CreateMap<StaffPayStructureCreateDto, StaffPayStructure>();
        CreateMap<StaffPayStructureUpdateDto, StaffPayStructure>();
        CreateMap<StaffPayStructureWithNavigationProperties, StaffPayStructureWithNavigationPropertiesDto>();

        CreateMap<StaffAnnualCost, StaffAnnualCostDto>();
        CreateMap<StaffAnnualCostCreateDto, StaffAnnualCost>();
        CreateMap<StaffAnnualCostUpdateDto, StaffAnnualCost>();
        CreateMap<StaffAnnualCostWithNavigationProperties, StaffAnnualCostWithNavigationPropertiesDto>();
        CreateMap<FiscalYearDto, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.Name));
    }
}
