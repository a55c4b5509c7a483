/*
 * Registers the AutoMapper maps that the application layer uses between entities and DTOs.
 * AutoMapper reads them all when this profile joins its configuration, so the order of the
 * CreateMap calls does not matter. Three kinds recur: entity to DTO for output, create and update
 * DTOs to entity for input, and entity to LookupDto for pick lists. A lookup map matches Id by
 * name and usually takes DisplayName from a ForMember. The WithNavigationProperties maps have no
 * member rules of their own; they convert each nested entity through the single-entity maps
 * defined in this same profile.
 */
using System;
using AutoMapper;
using Volo.Abp.Identity;
using Volo.CmsKit.Tags;
using Zaltavan.FM.FiscalYears;
using Zaltavan.School.Ages;
using Zaltavan.School.AppFileDescriptors;
using Zaltavan.School.Approvals;
using Zaltavan.School.Attachments;
using Zaltavan.School.Comments;
using Zaltavan.School.SchoolGrades;
using Zaltavan.School.Tags;
using Zaltavan.School.Contacts;
using Zaltavan.School.Follows;
using Zaltavan.School.Referrals;
using Zaltavan.School.RewardPoints;
using Zaltavan.School.Salaries;
using Zaltavan.School.Shared;
using Zaltavan.School.Staffs;
using Zaltavan.School.Students;
using Zaltavan.School.Buildings;
using Zaltavan.School.Classes;
using Zaltavan.School.Grades;
using Zaltavan.School.Schools;
using Zaltavan.School.Terms;
using Zaltavan.School.Rooms;
using Zaltavan.School.Bunks;

namespace Zaltavan.School;

public class SchoolApplicationAutoMapperProfile : Profile
{
    public SchoolApplicationAutoMapperProfile()
    {
        // Age, SchoolGrade and Attachment get only output maps here, so this profile cannot map a
        // create or update DTO onto them. Attachment has two, one for the API DTO and one for the
        // Excel row.
        CreateMap<Age, AgeDto>();
        CreateMap<SchoolGrade, SchoolGradeDto>();
        CreateMap<Attachment, AttachmentDto>();
        CreateMap<Attachment, AttachmentExcelDto>();
        // The source is the CmsKit Tag type and the destination is the school's TagDto; members
        // are matched by name.
        CreateMap<Tag, TagDto>();
        CreateMap<ContactWay, ContactWayDto>();
        // An input map copies each DTO member onto the entity member of the same name. Entity
        // members that the DTO lacks are left as they were when the map writes onto an existing
        // instance.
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
        // This map renames one source member to DisplayName. For example, a ReferralCategory whose
        // Name is "Web" becomes a LookupDto with its Id and DisplayName "Web".
        CreateMap<ReferralCategory, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.Name));
        CreateMap<Referral, ReferralDto>();
        CreateMap<ReferralCreateDto, Referral>();
        CreateMap<ReferralUpdateDto, Referral>();
        CreateMap<ReferralWithNavigationProperties, ReferralWithNavigationPropertiesDto>();
        // A LookupDto<Guid?> still takes the entity's Guid Id, which AutoMapper converts to the
        // nullable key type. Here the display text is KeyResult.
        CreateMap<Referral, LookupDto<Guid?>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.KeyResult));
        // Student lookups show FullName, as Staff lookups do further down.
        CreateMap<Student, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.FullName));
        CreateMap<ReferralSettlement, ReferralSettlementDto>();
        CreateMap<ReferralSettlementCreateDto, ReferralSettlement>();
        CreateMap<ReferralSettlementUpdateDto, ReferralSettlement>();
        CreateMap<ReferralSettlementWithNavigationProperties, ReferralSettlementWithNavigationPropertiesDto>();
        // Settlement lookups show the settlement number and use a nullable key, like the Referral
        // lookup.
        CreateMap<ReferralSettlement, LookupDto<Guid?>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.SettlementNumber));
        CreateMap<ReferralSettlementNote, ReferralSettlementNoteDto>();
        CreateMap<ReferralSettlementNoteCreateDto, ReferralSettlementNote>();
        CreateMap<ReferralSettlementNoteUpdateDto, ReferralSettlementNote>();
        CreateMap<ReferralSettlementNoteWithNavigationProperties, ReferralSettlementNoteWithNavigationPropertiesDto>();
        CreateMap<Job, JobDto>();
        CreateMap<JobCreateDto, Job>();
        CreateMap<JobUpdateDto, Job>();
        CreateMap<Job, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.Name));
        CreateMap<Staff, StaffDto>();
        CreateMap<StaffCreateDto, Staff>();
        CreateMap<StaffUpdateDto, Staff>();
        CreateMap<StaffWithNavigationProperties, StaffWithNavigationPropertiesDto>();
        // The IdentityUser type comes from the ABP identity module; its lookup shows UserName.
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
        // This map has no ForMember, so DisplayName is filled only if AutoMapper's name matching
        // finds a source member for it; otherwise it stays null. The same holds for the Class,
        // Term, Grade and ContactWay lookups.
        CreateMap<ClassCategory, LookupDto<Guid>>();

        CreateMap<Class, ClassDto>();
        CreateMap<ClassCreateDto, Class>();
        CreateMap<ClassUpdateDto, Class>();
        CreateMap<ClassWithNavigationProperties, ClassWithNavigationPropertiesDto>();

        CreateMap<Class, LookupDto<Guid>>();
        // Staff lookups show FullName.
        CreateMap<Staff, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.FullName));
        // ClassStaff has output maps only; no DTO maps onto it here.
        CreateMap<ClassStaff, ClassStaffDto>();
        CreateMap<ClassStaffWithNavigationProperties, ClassStaffWithNavigationPropertiesDto>();

        CreateMap<Building, BuildingDto>();
        CreateMap<BuildingCreateDto, Building>();
        CreateMap<BuildingUpdateDto, Building>();
        CreateMap<Building, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.Name));

        CreateMap<Room, RoomDto>();
        CreateMap<RoomCreateDto, Room>();
        CreateMap<RoomUpdateDto, Room>();
        CreateMap<RoomWithNavigationProperties, RoomWithNavigationPropertiesDto>();
        CreateMap<Room, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.Name));

        CreateMap<Bunk, BunkDto>();
        CreateMap<BunkCreateDto, Bunk>();
        CreateMap<BunkUpdateDto, Bunk>();
        CreateMap<BunkWithNavigationProperties, BunkWithNavigationPropertiesDto>();

        CreateMap<Student, StudentDto>();
        CreateMap<StudentCreateDto, Student>();
        // ConcurrencyStamp is ignored, so mapping a StudentUpdateDto onto a loaded Student keeps
        // the entity's own stamp. None of the other update maps in this profile has that rule.
        CreateMap<StudentUpdateDto, Student>().ForMember(d => d.ConcurrencyStamp, o => o.Ignore());
        CreateMap<StudentWithNavigationProperties, StudentWithNavigationPropertiesDto>();
        // AppFileDescriptor is mapped for output only.
        CreateMap<AppFileDescriptor, AppFileDescriptorDto>();
        CreateMap<Term, LookupDto<Guid>>();
        CreateMap<Grade, LookupDto<Guid>>();
        CreateMap<ContactWay, LookupDto<Guid>>();
        CreateMap<SchoolUnit, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.Name));
        CreateMap<Age, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.Name));
        CreateMap<SchoolGrade, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.Name));

        CreateMap<StudentClass, StudentClassDto>();
        CreateMap<StudentClassCreateDto, StudentClass>();
        CreateMap<StudentClassUpdateDto, StudentClass>();
        CreateMap<StudentClassHistory, StudentClassHistoryDto>();
        CreateMap<StudentClassHistoryCreateDto, StudentClassHistory>();
        CreateMap<StudentClassHistoryUpdateDto, StudentClassHistory>();

        CreateMap<RewardPointsHistory, RewardPointsHistoryDto>();
        CreateMap<RewardPointsHistoryCreateDto, RewardPointsHistory>();
        CreateMap<RewardPointsHistoryUpdateDto, RewardPointsHistory>();
        CreateMap<RewardPointsHistoryWithNavigationProperties, RewardPointsHistoryWithNavigationPropertiesDto>();

        CreateMap<Follow, FollowDto>();
        CreateMap<FollowCreateDto, Follow>();
        CreateMap<FollowUpdateDto, Follow>();
        CreateMap<FollowWithNavigationProperties, FollowWithNavigationPropertiesDto>();
        // Follow lookups show Record, with a nullable key.
        CreateMap<Follow, LookupDto<Guid?>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.Record));
        CreateMap<FollowUpWay, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.Name));
        CreateMap<FollowStatus, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.Name));

        CreateMap<Comment, CommentDto>();
        CreateMap<CommentCreateDto, Comment>();
        CreateMap<CommentUpdateDto, Comment>();
        CreateMap<CommentWithNavigationProperties, CommentWithNavigationPropertiesDto>();

        CreateMap<ContactPerson, ContactPersonDto>();
        CreateMap<ContactPersonCreateDto, ContactPerson>();
        CreateMap<ContactPersonUpdateDto, ContactPerson>();
        CreateMap<ContactPersonWithNavigationProperties, ContactPersonWithNavigationPropertiesDto>();

        // The PayUnitCategory lookup is keyed Guid?, unlike the PayUnit and PayStructure lookups
        // below, which use Guid.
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
        // The nested Salary, Staff and PayStructure members are converted through the Salary,
        // Staff and PayStructure output maps. The DTO's payment and charge-item members have no
        // source here.
        CreateMap<SalaryWithNavigationProperties, SalaryWithNavigationPropertiesDto>();
        // Salary lookups show Name.
        CreateMap<Salary, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.Name));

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
        // The source is a DTO from the fiscal-years namespace, not an entity; its Name becomes
        // DisplayName.
        CreateMap<FiscalYearDto, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.Name));
        CreateMap<Leave, LeaveDto>();
        CreateMap<LeaveCreateDto, Leave>();
        // Leave has two create maps. LeaveBulkCreateDto also maps onto Leave, filling whichever of
        // its members share names with Leave.
        CreateMap<LeaveBulkCreateDto, Leave>();
        CreateMap<LeaveUpdateDto, Leave>();
        CreateMap<LeaveWithNavigationProperties, LeaveWithNavigationPropertiesDto>();
        // Leave lookups show Number.
        CreateMap<Leave, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.Number));

        CreateMap<LeaveChange, LeaveChangeDto>();
        CreateMap<LeaveChangeCreateDto, LeaveChange>();
        CreateMap<LeaveChangeUpdateDto, LeaveChange>();
        CreateMap<LeaveChangeWithNavigationProperties, LeaveChangeWithNavigationPropertiesDto>();

        CreateMap<Approver, ApproverDto>();
        CreateMap<ApproverCreateDto, Approver>();
        CreateMap<ApproverUpdateDto, Approver>();
        CreateMap<ApproverWithNavigationProperties, ApproverWithNavigationPropertiesDto>();
        // Approver lookups show ApprovalComment as their display text.
        CreateMap<Approver, LookupDto<Guid>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.ApprovalComment));

        CreateMap<ApprovalRecord, ApprovalRecordDto>();
        CreateMap<ApprovalRecordCreateDto, ApprovalRecord>();
        CreateMap<ApprovalRecordUpdateDto, ApprovalRecord>();
        CreateMap<ApprovalRecordWithNavigationProperties, ApprovalRecordWithNavigationPropertiesDto>();

        CreateMap<LeaveSchool, LeaveSchoolDto>();
        CreateMap<LeaveSchoolCreateDto, LeaveSchool>();
        CreateMap<LeaveSchoolUpdateDto, LeaveSchool>();
        CreateMap<LeaveSchoolWithNavigationProperties, LeaveSchoolWithNavigationPropertiesDto>();
    }
}
