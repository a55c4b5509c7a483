/*
 * Serves the student records of the current tenant: filtered paging and Excel export, single
 * reads, lookup lists for pickers, and create, update, delete and attachment calls. The list and
 * export methods first turn an optional tag into a list of student ids. They then pass every
 * filter to the student repository and fill in each mapped row with further repository calls, one
 * student at a time. Create and update can create a sign-in user for the student, or move one to
 * it, before saving. Create defers class placement, registration reward points and a created event
 * until the unit of work completes, while update defers only the reward points. Both add files
 * through CreateAttachmentsAsync once the student has been saved.
 */
using System;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Collections.Generic;
using Zaltavan.School.Approvals;
using Zaltavan.School.Attachments;
using Zaltavan.School.Contacts;
using Zaltavan.School.Contacts.Exporting;
using Zaltavan.School.Localization;
using Zaltavan.School.Permissions;
using Zaltavan.School.RewardPoints;
using Zaltavan.School.Rooms;
using Zaltavan.School.Settings;
using Zaltavan.School.Shared;
using Zaltavan.School.Students.Exporting;
using Zaltavan.School.Users;

using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.ObjectMapping;
using Volo.Abp.Domain.Repositories;

using Volo.Abp;
using Volo.Abp.Settings;
using EasyAbp.FileManagement.Files;
using Volo.CmsKit.Tags;
using System.Threading.Tasks;
using Zaltavan.School.Bunks;
using Zaltavan.School.Classes;
using Zaltavan.School.Grades;
using Zaltavan.School.Referrals;
using Volo.Abp.EventBus.Distributed;
using Zaltavan.School.Schools;
using Zaltavan.School.Terms;
using Volo.Abp.Identity;
using IdentityUser = Volo.Abp.Identity.IdentityUser;

namespace Zaltavan.School.Students
{

    /// <summary>
    /// Automatic remote API exposure is turned off for this service. Every method needs the base
    /// students permission, and the create, edit and delete methods below also need their own
    /// stricter permission.
    /// </summary>
    [RemoteService(IsEnabled = false)]
    [Authorize(SchoolPermissions.Students.Default)]
    public class StudentAppService : ApplicationService, IStudentAppService
    {
        private readonly IStudentRepository _studentRepository;
        /// <summary>
        /// Used only for reading users, in lookups and in navigation fill-ins. Creating and
        /// changing users goes through UserManager, so that identity rules and validation apply.
        /// </summary>
        private readonly IRepository<IdentityUser, Guid> _appUserRepository;
        private readonly IRepository<Term, Guid> _termRepository;
        private readonly IRepository<Grade, Guid> _gradeRepository;
        private readonly IRepository<Class, Guid> _classRepository;
        private readonly IRepository<ContactWay, Guid> _contactWayRepository;
        private readonly IRepository<SchoolUnit, Guid> _schoolUnitRepository;
        private readonly ILeaveRepository _leaveRepository;
        private readonly ILeaveSchoolRepository _leaveSchoolRepository;
        private readonly IStudentClassRepository _studentClassRepository;
        private readonly IStudentClassHistoryRepository _studentClassHistoryRepository;
        private readonly IRoomRepository _roomRepository;
        private readonly IBunkRepository _bunkRepository;
        private readonly IReferralRepository _referralRepository;
        /// <summary>
        /// Returns the ids of tagged entities as strings, and the list and export methods parse
        /// these into Guids.
        /// </summary>
        private readonly IEntityTagRepository _entityTagRepository;
        private readonly IStudentManager _studentManager;
        private readonly IRewardPointsManager _rewardPointsManager;
        private readonly IStudentExcelExporter _studentExcelExporter;
        private readonly IContactPersonExcelExporter _contactPersonExcelExporter;
        private readonly IContactPersonRepository _contactPersonRepository;
        private readonly IAttachmentRepository _attachmentRepository;
        /// <summary>
        /// Supplies file name, id and MIME type for each file id when attachment rows are built.
        /// </summary>
        private readonly IFileAppService _fileService;
        /// <summary>
        /// Carries the student created and updated events that also tell handlers whether to send a
        /// registration SMS.
        /// </summary>
        private readonly IDistributedEventBus _distributedEventBus;

        /// <summary>
        /// Creates student users, adds default roles, and sets name, phone number, user name and
        /// email, checking each result for errors.
        /// </summary>
        protected IdentityUserManager UserManager { get; }
        protected IOptions<Microsoft.AspNetCore.Identity.IdentityOptions> IdentityOptions { get; }

        public StudentAppService(
            IStudentRepository studentRepository,
            IRepository<IdentityUser, Guid> appUserRepository,
            IRepository<Term, Guid> termRepository,
            IRepository<Grade, Guid> gradeRepository,
            IRepository<Class, Guid> classRepository,
            IRepository<ContactWay, Guid> contactWayRepository,
            IRepository<SchoolUnit, Guid> schoolUnitRepository,
            ILeaveRepository leaveRepository,
            ILeaveSchoolRepository leaveSchoolRepository,
            IStudentClassRepository studentClassRepository,
            IStudentClassHistoryRepository studentClassHistoryRepository,
            IRoomRepository roomRepository,
            IBunkRepository bunkRepository,
            IReferralRepository referralRepository,
            IEntityTagRepository entityTagRepository,
            IStudentManager studentManager,
            IRewardPointsManager rewardPointsManager,
            IStudentExcelExporter studentExcelExporter,
            IContactPersonExcelExporter contactPersonExcelExporter,
            IContactPersonRepository contactPersonRepository,
            IDistributedEventBus distributedEventBus,
            IdentityUserManager userManager,
            IAttachmentRepository attachmentRepository,
            IFileAppService fileService,
            IOptions<Microsoft.AspNetCore.Identity.IdentityOptions> identityOptions)
        {

            _studentRepository = studentRepository;
            _appUserRepository = appUserRepository;
            _termRepository = termRepository;
            _gradeRepository = gradeRepository;
            _classRepository = classRepository;
            _contactWayRepository = contactWayRepository;
            _schoolUnitRepository = schoolUnitRepository;
            _leaveRepository = leaveRepository;
            _leaveSchoolRepository = leaveSchoolRepository;
            _studentClassRepository = studentClassRepository;
            _studentClassHistoryRepository = studentClassHistoryRepository;
            _roomRepository = roomRepository;
            _bunkRepository = bunkRepository;
            _referralRepository = referralRepository;

            _entityTagRepository = entityTagRepository;

            _studentManager = studentManager;
            _studentExcelExporter = studentExcelExporter;
            _contactPersonExcelExporter = contactPersonExcelExporter;
            _contactPersonRepository = contactPersonRepository;

            _rewardPointsManager = rewardPointsManager;

            _attachmentRepository = attachmentRepository;
            _fileService = fileService;

            _distributedEventBus = distributedEventBus;
            UserManager = userManager;
            IdentityOptions = identityOptions;

            // Makes L[...] look up the keys used in this class from the school localization
            // resource.
            LocalizationResource = typeof(SchoolResource);


        }

        /// <summary>
        /// Returns one page of students and fills each row with its live points balance, class
        /// names, room and bunk, contacts, referrals and current leave records. The fill-in takes
        /// several queries for each student on the page.
        /// </summary>
        public virtual async Task<PagedResultDto<StudentWithNavigationPropertiesDto>> GetListAsync(GetStudentsInput input)
        {

            var studentIds = new List<Guid>();
            // With a tag, studentIds holds the ids of the entities carrying it. Without a tag the
            // list stays empty, and the empty list is still passed to the repository.
            if (input.TagId != null)
            {
                var filterTargetIds = await _entityTagRepository.GetEntityIdsFilteredByTagAsync((Guid)input.TagId, CurrentTenant.Id);

                foreach (var id in filterTargetIds)
                {
                    // Guid.Parse throws on any tagged entity id that is not a Guid, and that fails
                    // the whole request.
                    studentIds.Add(Guid.Parse(id));
                }
            }

            // The count and the page calls take the same filters in the same positional order, so
            // totalCount describes the set being paged. Any new filter must be added to both
            // calls.
            var totalCount = await _studentRepository.GetCountAsync(input.FilterText, input.Name, input.Surname,
                input.SerialNumber, input.PhoneNumber, input.IDNumber, input.Gender, input.CheckInDateMin,
                 input.CheckInDateMax, input.CheckOutDateMin, input.CheckOutDateMax, input.State, input.Nationality,
                input.IsActive, input.RegisteredResidence, input.Remark, input.BirthdayMin,
                input.BirthdayMax, input.BunkId, input.DormitoryRoomId, input.ProfessionalCourseAppraisal,
                input.LiteracyCourseAppraisal, input.FullName, input.PointsBalanceMin, input.PointsBalanceMax,
                input.AppUserId, input.TermId, input.GradeId, input.ClassId, input.ContactWayId, input.SchoolUnitId, studentIds);
            var items = await _studentRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Name, input.Surname,
                input.SerialNumber, input.PhoneNumber, input.IDNumber, input.Gender,
                input.CheckInDateMin, input.CheckInDateMax, input.CheckOutDateMin, input.CheckOutDateMax, input.State,
                input.Nationality, input.IsActive, input.RegisteredResidence,
                input.Remark, input.BirthdayMin, input.BirthdayMax, input.BunkId, input.DormitoryRoomId,
                input.ProfessionalCourseAppraisal, input.LiteracyCourseAppraisal, input.FullName,
                input.PointsBalanceMin, input.PointsBalanceMax,
                input.AppUserId, input.TermId, input.GradeId, input.ClassId, input.ContactWayId, input.SchoolUnitId,
                studentIds,
                input.Sorting, input.MaxResultCount, input.SkipCount);

            // Mapping comes first, so the fill-in below writes onto DTOs and never onto tracked
            // entities.
            var result = ObjectMapper.Map<List<StudentWithNavigationProperties>, List<StudentWithNavigationPropertiesDto>>(items);

            foreach (var item in result)
            {

                if (item.Student.AppUserId != null)
                {
                    // The balance is computed live for each student. It is copied onto the nested
                    // Student DTO as well, so both places show the same figure.
                    item.PointsBalance = await _rewardPointsManager
                    .GetRewardPointsBalanceAsync((Guid)item.Student.AppUserId);
                    item.Student.PointsBalance = item.PointsBalance;
                }


                // This is a positional filter on the student's class rows. UpdateAsync makes the
                // same call with the last argument false to find rows it deletes.
                var studentClassList = await _studentClassRepository.GetListAsync(
                    null, item.Student.Id, null, false, null, null, null,
                    null, null, null, null, true);

                item.StudentClasses = ObjectMapper.Map<List<StudentClass>, List<StudentClassDto>>(studentClassList);

                foreach (var studentClass in item.StudentClasses)
                {
                    // A separate fetch for each class fills in its display name. GetAsync throws
                    // if a class row no longer exists, and that fails the listing.
                    var cls = await _classRepository.GetAsync(studentClass.ClassId);
                    studentClass.ClassName = cls.DisplayName;
                }

                // Room and bunk names are set only when both ids are present. The room name comes
                // from the bunk's own room navigation, not from DormitoryRoomId.
                if (item.Student.DormitoryRoomId != null && item.Student.BunkId != null)
                {
                    var bunk = ObjectMapper.Map<BunkWithNavigationProperties, BunkWithNavigationPropertiesDto>(
                        await _bunkRepository.GetWithNavigationPropertiesAsync((Guid)item.Student.BunkId));
                    item.RoomName = bunk.Room.Name;
                    item.BunkName = bunk.Bunk.Name;
                }

                // int.MaxValue removes paging, so all contacts of the student are returned.
                var contactPeople = await _contactPersonRepository.GetListWithNavigationPropertiesAsync(
                    studentId: item.Student.Id, maxResultCount: int.MaxValue);

                item.ContactPersons = ObjectMapper.Map<List<ContactPersonWithNavigationProperties>, List<ContactPersonWithNavigationPropertiesDto>>(contactPeople);


                var referrals = await _referralRepository.GetListWithNavigationPropertiesAsync(studentId: item.Student.Id, maxResultCount: int.MaxValue);

                foreach (var referral in referrals)
                {

                    // The referring user is filled in on each referral before mapping, so the DTO
                    // carries it. GetAsync throws if that user has been removed.
                    if (referral.Referral.AppUserId != null)
                    {
                        var appUser = await _appUserRepository.GetAsync((Guid)referral.Referral.AppUserId);
                        referral.AppUser = appUser;
                    }

                }


                item.Referrals = ObjectMapper.Map<List<ReferralWithNavigationProperties>, List<ReferralWithNavigationPropertiesDto>>(referrals);

                // For a student on leave who has a user, the newest leave whose state is at or
                // below Approved in enum order becomes ActiveLeave. The comparison is by numeric
                // enum value, so every state declared before Approved also matches.
                if (item.Student.State == StudentStatus.Leave && item.Student.AppUserId != null)
                {
                    var query = (await _leaveRepository.GetQueryableAsync()).Where(x => x.ApplicantId == item.Student.AppUserId && x.LeaveState <= LeaveState.Approved);
                    query = query.OrderByDescending(x => x.CreationTime);
                    var leave = await AsyncExecuter.FirstOrDefaultAsync(query);
                    if (leave != null)
                    {
                        item.ActiveLeave = ObjectMapper.Map<Leave, LeaveDto>(leave);
                    }
                }

                // Every state at or after Quit in enum order gets the newest leave-school record,
                // ordered by creation time.
                if (item.Student.State >= StudentStatus.Quit)
                {
                    var query = (await _leaveSchoolRepository.GetQueryableAsync()).Where(x => x.StudentId == item.Student.Id);
                    query = query.OrderByDescending(x => x.CreationTime);
                    var leave = await AsyncExecuter.FirstOrDefaultAsync(query);
                    if (leave != null)
                    {
                        item.LeaveSchool = ObjectMapper.Map<LeaveSchool, LeaveSchoolDto>(leave);
                    }
                }
            }

            // The total comes from the count query and not from result.Count, so paging clients
            // see the full number of matches.
            return new PagedResultDto<StudentWithNavigationPropertiesDto>(
                totalCount,
                result
            );
        }

        /// <summary>
        /// Exports every student that matches the filters, not just one page. Each row gets only
        /// points and class names, and PointsBalance is set on the wrapper only, not on the nested
        /// Student.
        /// </summary>
        public virtual async Task<Shared.FileDto> GetListToExcelAsync(GetStudentsInput input)
        {

            var studentIds = new List<Guid>();
            if (input.TagId != null)
            {
                var filterTargetIds = await _entityTagRepository.GetEntityIdsFilteredByTagAsync((Guid)input.TagId, CurrentTenant.Id);
                foreach (var id in filterTargetIds)
                {
                    studentIds.Add(Guid.Parse(id));
                }
            }
            // These lines overwrite the caller's paging on the input object itself. Rows are
            // exported in input.Sorting order, starting at the first match.
            input.MaxResultCount = int.MaxValue;
            input.SkipCount = 0;
            var items = await _studentRepository.GetListWithNavigationPropertiesAsync(input.FilterText,
                input.Name, input.Surname, input.SerialNumber, input.PhoneNumber, input.IDNumber, input.Gender,
                input.CheckInDateMin, input.CheckInDateMax, input.CheckOutDateMin, input.CheckOutDateMax, input.State,
                input.Nationality, input.IsActive, input.RegisteredResidence,
                input.Remark, input.BirthdayMin, input.BirthdayMax, input.BunkId, input.DormitoryRoomId,
                input.ProfessionalCourseAppraisal, input.LiteracyCourseAppraisal, input.FullName,
                input.PointsBalanceMin, input.PointsBalanceMax,
                input.AppUserId, input.TermId, input.GradeId, input.ClassId, input.ContactWayId, input.SchoolUnitId,
                studentIds,
                input.Sorting, input.MaxResultCount,
                input.SkipCount
            );

            var result = ObjectMapper.Map<List<StudentWithNavigationProperties>, List<StudentWithNavigationPropertiesDto>>(items);

            foreach (var item in result)
            {

                if (item.Student.AppUserId != null)
                {
                    item.PointsBalance = await _rewardPointsManager
                        .GetRewardPointsBalanceAsync((Guid)item.Student.AppUserId);
                }


                var studentClassList = await _studentClassRepository.GetListAsync(
                    null, item.Student.Id, null, false, null, null, null,
                    null, null, null, null, true);

                item.StudentClasses = ObjectMapper.Map<List<StudentClass>, List<StudentClassDto>>(studentClassList);

                foreach (var studentClass in item.StudentClasses)
                {
                    var cls = await _classRepository.GetAsync(studentClass.ClassId);
                    studentClass.ClassName = cls.DisplayName;
                }


            }

            // The exporter builds the spreadsheet from the filled rows and returns it as a file
            // DTO.
            return await _studentExcelExporter.ExportToFile(result);
        }

        /// <summary>
        /// Exports the contacts of every matching student. It makes one contact query per student
        /// and joins the results in student order, so students with no contacts add nothing.
        /// </summary>
        public virtual async Task<Shared.FileDto> GetContactPersonListToExcelAsync(GetStudentsInput input)
        {
            var studentIds = new List<Guid>();

            if (input.TagId.HasValue)
            {
                var filterTargetIds = await _entityTagRepository.GetEntityIdsFilteredByTagAsync((Guid)input.TagId, CurrentTenant.Id);
                foreach (var id in filterTargetIds)
                {
                    studentIds.Add(Guid.Parse(id));
                }
            }

            // As in the student export, paging is forced to return the whole filtered set.
            input.MaxResultCount = int.MaxValue;
            input.SkipCount = 0;
            var items = await _studentRepository.GetListWithNavigationPropertiesAsync(input.FilterText,
                input.Name, input.Surname, input.SerialNumber, input.PhoneNumber, input.IDNumber, input.Gender,
                input.CheckInDateMin, input.CheckInDateMax, input.CheckOutDateMin, input.CheckOutDateMax, input.State,
                input.Nationality, input.IsActive, input.RegisteredResidence,
                input.Remark, input.BirthdayMin, input.BirthdayMax, input.BunkId, input.DormitoryRoomId,
                input.ProfessionalCourseAppraisal, input.LiteracyCourseAppraisal, input.FullName,
                input.PointsBalanceMin, input.PointsBalanceMax,
                input.AppUserId, input.TermId, input.GradeId, input.ClassId, input.ContactWayId, input.SchoolUnitId,
                studentIds,
                input.Sorting, input.MaxResultCount,
                input.SkipCount
            );


            var contactPeople = new List<ContactPersonWithNavigationProperties>();
            foreach (var item in items)
            {
                if (item != null)
                {
                    // The input DTO only carries StudentId and an unlimited page size. Every other
                    // contact filter keeps its default value in the positional call below.
                    var getInput = new GetContactPersonsInput()
                    {
                        StudentId = item.Student.Id,
                        MaxResultCount = int.MaxValue
                    };

                    var list = await _contactPersonRepository.GetListWithNavigationPropertiesAsync(
                        getInput.FilterText, getInput.Name, getInput.Surname, getInput.FullName, getInput.ContactPersonType, getInput.PhoneNumber, getInput.Description, getInput.IsPrimary, getInput.DisplayOrderMin, getInput.DisplayOrderMax, getInput.StudentId, getInput.Sorting, getInput.MaxResultCount, getInput.SkipCount);

                    contactPeople.AddRange(list);

                }
            }

            var contactPeopleDto =
                ObjectMapper.Map<List<ContactPersonWithNavigationProperties>, List<ContactPersonWithNavigationPropertiesDto>>(
                    contactPeople);

            // No await is needed here because this exporter returns the file directly.
            return _contactPersonExcelExporter.ExportToFile(contactPeopleDto);
        }



        /// <summary>
        /// Reads one student with its navigation properties. When a user is bound, it adds the
        /// mapped identity user, and GetAsync throws if that user is missing.
        /// </summary>
        public virtual async Task<StudentWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {

            var result = ObjectMapper.Map<StudentWithNavigationProperties, StudentWithNavigationPropertiesDto>(
                await _studentRepository.GetWithNavigationPropertiesAsync(id));


            if (result.Student.AppUserId != null)
            {
                var appUser = await _appUserRepository.GetAsync((Guid)result.Student.AppUserId);
                result.AppUser = ObjectMapper.Map<IdentityUser, IdentityUserDto>(appUser);
            }

            return result;
        }

        public virtual async Task<StudentDto> GetAsync(Guid id)
        {
            var student = await _studentRepository.GetAsync(id);
            return ObjectMapper.Map<Student, StudentDto>(student);
        }

        /// <summary>
        /// The id here is a user id, not a student id. The first student bound to that user is
        /// mapped.
        /// </summary>
        public virtual async Task<StudentDto> GetByUserAsync(Guid id)
        {

            var query = (await _studentRepository.GetQueryableAsync()).Where(s => s.AppUserId == id);
            var student = await AsyncExecuter.FirstOrDefaultAsync(query);

            return ObjectMapper.Map<Student, StudentDto>(student);

        }


        /// <summary>
        /// Builds a paged user picker. The filter matches user name, name, surname, or surname and
        /// name joined with no space. For example, surname "Li" and name "Wei" match the filter
        /// "LiWei".
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid?>>> GetAppUserLookupAsync(LookupRequestDto input)
        {

            var query = (await _appUserRepository.GetQueryableAsync()).WhereIf(
                    !string.IsNullOrWhiteSpace(input.Filter),
                    x => x.UserName != null && x.UserName.Contains(input.Filter) ||
                         x.Name != null && x.Name.Contains(input.Filter) ||
                         x.Surname != null && x.Surname.Contains(input.Filter) ||
                         x.Surname != null && x.Name != null && (x.Surname + x.Name).Contains(input.Filter)
                );

            // The page is read first, and then the count runs on the same filtered query without
            // paging, so TotalCount covers all matches.
            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<IdentityUser>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid?>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<IdentityUser>, List<LookupDto<Guid?>>>(lookupData)
            };
        }

        /// <summary>
        /// Builds a term picker that matches the filter against Name or DisplayName.
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid?>>> GetTermLookupAsync(LookupRequestDto input)
        {

            var query = (await _termRepository.GetQueryableAsync()).WhereIf(
                   !string.IsNullOrWhiteSpace(input.Filter),
                  e => e.Name != null && e.Name.Contains(input.Filter) ||
                       e.DisplayName != null && e.DisplayName.Contains(input.Filter));


            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Term>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid?>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Term>, List<LookupDto<Guid?>>>(lookupData)
            };
        }

        public virtual async Task<PagedResultDto<LookupDto<Guid?>>> GetGradeLookupAsync(LookupRequestDto input)
        {

            // Sorting by Code descending before paging puts the highest codes first and keeps
            // pages in a stable order.
            var query = (await _gradeRepository.GetQueryableAsync()).WhereIf(
                      !string.IsNullOrWhiteSpace(input.Filter),
                      e => e.Name != null && e.Name.Contains(input.Filter) ||
                      e.DisplayName != null && e.DisplayName.Contains(input.Filter)).OrderByDescending(x => x.Code);

            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Grade>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid?>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Grade>, List<LookupDto<Guid?>>>(lookupData)
            };
        }

        public virtual async Task<PagedResultDto<LookupDto<Guid?>>> GetClassLookupAsync(LookupRequestDto input)
        {

            // Only active classes are listed, sorted by display name. The count uses the same
            // query, so inactive classes are excluded from TotalCount too.
            var query = (await _classRepository.GetQueryableAsync()).WhereIf(
                  !string.IsNullOrWhiteSpace(input.Filter),
                  e => e.Name != null && e.Name.Contains(input.Filter) ||
                       e.DisplayName != null && e.DisplayName.Contains(input.Filter))
                .Where(x => x.IsActive == true)
                .OrderBy(x => x.DisplayName);


            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Class>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid?>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Class>, List<LookupDto<Guid?>>>(lookupData)
            };
        }

        /// <summary>
        /// Builds a contact way picker that matches the filter against Name or DisplayName.
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid?>>> GetContactWayLookupAsync(LookupRequestDto input)
        {

            var query = (await _contactWayRepository.GetQueryableAsync()).WhereIf(
                   !string.IsNullOrWhiteSpace(input.Filter),
                  e => e.Name != null && e.Name.Contains(input.Filter) ||
                       e.DisplayName != null && e.DisplayName.Contains(input.Filter));


            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<ContactWay>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid?>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<ContactWay>, List<LookupDto<Guid?>>>(lookupData)
            };
        }

        /// <summary>
        /// Builds a school unit picker that matches the filter against Name or FullName.
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid?>>> GetSchoolUnitLookupAsync(LookupRequestDto input)
        {

            var query = (await _schoolUnitRepository.GetQueryableAsync()).WhereIf(
                   !string.IsNullOrWhiteSpace(input.Filter),
                  e => e.Name != null && e.Name.Contains(input.Filter) ||
                       e.FullName != null && e.FullName.Contains(input.Filter));


            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<SchoolUnit>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid?>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<SchoolUnit>, List<LookupDto<Guid?>>>(lookupData)
            };
        }

        /// <summary>
        /// Unlike the other pickers, room lookups return non-nullable Guid keys.
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetRoomLookupAsync(LookupRequestDto input)
        {

            var query = (await _roomRepository.GetQueryableAsync()).WhereIf(
                   !string.IsNullOrWhiteSpace(input.Filter),
                  x => x.Name != null && x.Name.Contains(input.Filter));

            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Room>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Room>, List<LookupDto<Guid>>>(lookupData)
            };
        }



        /// <summary>
        /// Deletes only the student row through the repository. Class rows, contacts and
        /// attachments are not touched by this method.
        /// </summary>
        [Authorize(SchoolPermissions.Students.Delete)]
        public virtual async Task DeleteAsync(Guid id)
        {
            await _studentRepository.DeleteAsync(id);
        }

        /// <summary>
        /// Creates a student and may create a user for them. It saves the student and attachments,
        /// then queues class placement, reward points and a created event for after the unit of
        /// work completes.
        /// </summary>
        [Authorize(SchoolPermissions.Students.Create)]
        public virtual async Task<StudentDto> CreateAsync(StudentCreateDto input)
        {

            var student = ObjectMapper.Map<StudentCreateDto, Student>(input);

            // A user stays bound to at most one student. Any existing student holding the
            // requested user is unbound and saved before the new student is inserted.
            if (input.AppUserId != null)
            {
                var bindStudent = await _studentRepository.FirstOrDefaultAsync(x => x.AppUserId == input.AppUserId.Value);

                if (bindStudent != null)
                {
                    bindStudent.AppUserId = null;
                    await _studentRepository.UpdateAsync(bindStudent);
                    await CurrentUnitOfWork.SaveChangesAsync();
                }
            }

            // A new user is created only when none was chosen and the request asks for one.
            if (input.AppUserId == null && input.IsCreateUser)
            {
                // is create user;

                var appUser = new AppUserCreateDto();
                appUser.TenantId = CurrentTenant.Id;
                appUser.Surname = input.Surname;
                appUser.Name = input.Name;
                appUser.PhoneNumber = input.PhoneNumber;
                // The user name is the phone number. With no phone number, it is the first eight
                // characters of a new GUID, for example "3f2a9c1e". The email is the user name
                // plus a fixed mail domain.
                if (!string.IsNullOrWhiteSpace(input.PhoneNumber))
                {
                    appUser.UserName = input.PhoneNumber;
                    appUser.Email = input.PhoneNumber + "@student-mail.example";
                }
                else
                {
                    var id = GuidGenerator.Create().ToString().Substring(0, 8);
                    appUser.UserName = id;
                    appUser.Email = id + "@student-mail.example";
                }



                // Each CheckErrors throws when the identity result failed. For example, creation
                // fails if another user already has this phone number as user name.
                var user = new IdentityUser(
                    GuidGenerator.Create(),
                    appUser.UserName,
                    appUser.Email,
                    CurrentTenant.Id
                );

                (await UserManager.CreateAsync(user)).CheckErrors();
                (await UserManager.AddDefaultRolesAsync(user)).CheckErrors();

                // The mapped DTO is used only to read the new user's Id.
                var studentUser = ObjectMapper.Map<IdentityUser, IdentityUserDto>(user);

                (await UserManager.SetPhoneNumberAsync(user, appUser.PhoneNumber)).CheckErrors();

                // Name and surname are set after creation and saved with a separate update.
                user.Surname = appUser.Surname;
                user.Name = appUser.Name;
                (await UserManager.UpdateAsync(user)).CheckErrors();

                student.AppUserId = studentUser.Id;

            }


            // The tenant is set explicitly. autoSave makes sure student.Id is stored before
            // attachments refer to it.
            student.TenantId = CurrentTenant.Id;
            student = await _studentRepository.InsertAsync(student, autoSave: true);


            // FileIds is read without a null check, so callers must send an empty list when there
            // are no files.
            if (input.FileIds.Count > 0)
            {
                var createInput = new AttachmentCreateBulkDto()
                {
                    EntityId = student.Id,
                    EntityType = "Student",
                    FileIds = input.FileIds
                };

                await CreateAttachmentsAsync(createInput);
            }


            await CurrentUnitOfWork.SaveChangesAsync();

            // The callback runs only after the unit of work completes, so class placement, points
            // and the event see the committed student.
            CurrentUnitOfWork.OnCompleted(async () =>
            {
                if (input.ClassId != null)
                {
                    // The class row and its history both start from the check-in date, or from now
                    // when the student has none.
                    var studentClass = new StudentClass(
                                GuidGenerator.Create(), student.Id, (Guid)input.ClassId, true, L["NewRegistrationlWithCheckin"], null, L["NewRegistrationlWithCheckin"], true, 0, student.CheckInDate ?? Clock.Now)
                    {
                        TenantId = student.TenantId
                    };

                    await _studentClassRepository.InsertAsync(studentClass, autoSave: true);

                    // The history row records this placement with change type Create.
                    var studentClassHistory = new StudentClassHistory(
                        GuidGenerator.Create(), student.Id, (Guid)input.ClassId,
                        L["NewRegistrationlWithCheckin"], student.CheckInDate ?? Clock.Now,
                        StudentClassChangeType.Create
                    )
                    { TenantId = student.TenantId };

                    await _studentClassHistoryRepository.InsertAsync(studentClassHistory, autoSave: true);
                }

                // Each setting has a fallback: points off, zero points, zero validity days and
                // zero delay. With these fallbacks no points are added.
                var isRewardPointsEnabled = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.Enabled, false);
                var pointsForRegistration = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.PointsForRegistration, 0);
                var registrationPointsValidity = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.RegistrationPointsValidity, 0);

                var activationDelay = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.ActivationDelay, 0);

                var activationDelayPeriodId = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.ActivationDelayPeriodId, 0);
                DateTime? activeDateTime = null;
                // Activation is delayed by the hours that ToHours gives for the configured period.
                // For example, if it returns 48, the points become active two days from now.
                if (activationDelay > 0)
                {
                    var hours = ((RewardPointsActivatingDelayPeriod)activationDelayPeriodId).ToHours(activationDelay);
                    activeDateTime = Clock.Now.AddHours(hours);
                }
                DateTime? expiryTime = null;
                // Validity is counted from activation, or from now if there is no delay. With a
                // 48-hour delay and 30 days of validity, expiry falls 32 days from now.
                if (registrationPointsValidity > 0)
                {
                    expiryTime = (activeDateTime ?? Clock.Now).AddDays(registrationPointsValidity);
                }


                // Points need the feature turned on, a positive amount and a bound user. A student
                // created without a user gets none.
                if (isRewardPointsEnabled && pointsForRegistration > 0)
                {
                    if (student.AppUserId != null)
                    {
                        await _rewardPointsManager.AddRewardPointsHistoryEntryAsync(
                            student.TenantId,
                            (Guid)student.AppUserId,
                            pointsForRegistration,
                            L["RewardPointsAddedForRegistration"],
                            0m,
                            RewardPointType.Registration,
                            activeDateTime,
                            expiryTime);
                    }
                }


                // The created event is published whether or not points were added. IsSendSms
                // passes on the request's choice about a registration SMS.
                await _distributedEventBus.PublishAsync(new StudentCreatedEto
                {
                    TenantId = student.TenantId,
                    TenantName = CurrentTenant.Name,
                    StudentId = student.Id,
                    FullName = student.FullName,
                    IsSendSms = input.IsSendRegistrationSms,
                    PhoneNumber = student.PhoneNumber
                });
            });

            return ObjectMapper.Map<Student, StudentDto>(student);

        }

        /// <summary>
        /// Updates a student together with their class placements and possibly their user. Major
        /// class, serial number, user sync and class-row clean-up follow the steps below.
        /// </summary>
        [Authorize(SchoolPermissions.Students.Edit)]
        public virtual async Task<StudentDto> UpdateAsync(Guid id, StudentUpdateDto input)
        {
            var student = await _studentRepository.GetAsync(id);

            // The user bound before the update is kept, so that user details are synced only when
            // the bound user has not changed.
            var originalStudentUserId = student.AppUserId;

            // The manager resolves each assigned and cancelled class id into the student's class
            // row.
            var assignedClasses = new List<StudentClass>();
            if (input.AssignedClassIds != null && input.AssignedClassIds.Count > 0)
            {
                foreach (var classId in input.AssignedClassIds)
                {

                    var studentClass = await _studentManager.GetStudentClassAsync(CurrentTenant.Id, student.Id, classId);
                    assignedClasses.Add(studentClass);
                }
            }

            var cancelledClasses = new List<StudentClass>();
            if (input.CancelledClassIds != null && input.CancelledClassIds.Count > 0)
            {
                foreach (var classId in input.CancelledClassIds)
                {
                    var studentClass = await _studentManager.GetStudentClassAsync(CurrentTenant.Id, student.Id, classId);
                    cancelledClasses.Add(studentClass);
                }
            }

            // More than one major class is rejected before anything changes. For example, two
            // assigned ids that both resolve to major rows throw here.
            if (assignedClasses.Where(c => c.IsMajor).Count() > 1)
            {
                throw new UserFriendlyException(L["OneStudentOnlyCouldHasOneMajorClass"], logLevel: LogLevel.Warning);
            }

            await _studentManager.SetClassesAsync(CurrentTenant.Id, student, assignedClasses, cancelledClasses);

            // The only major assigned class becomes input.ClassId and overrides any class id the
            // client sent. With no major class, ClassId becomes null.
            var majorStudentClassId = assignedClasses.Where(ac => ac.IsMajor)
                .FirstOrDefault()?.ClassId;

            input.ClassId = majorStudentClassId;

            // A change of class, grade, term or gender clears the serial number, and it stays
            // empty until GenerateSerialNumberAsync runs.
            if (student.ClassId != majorStudentClassId || student.GradeId != input.GradeId || student.TermId != input.TermId || student.Gender != input.Gender)
            {
                student.SerialNumber = input.SerialNumber = string.Empty;
            }

            // Copies the input onto the tracked student, including the cleared serial number and
            // the derived ClassId.
            ObjectMapper.Map(input, student);


            // Works like the user creation in CreateAsync, but is triggered by IsReCreateUser. The
            // same user name and email rules apply.
            if (input.AppUserId == null && input.IsReCreateUser)
            {
                // is create user;

                var appUser = new AppUserCreateDto();
                appUser.TenantId = CurrentTenant.Id;
                appUser.Surname = input.Surname;
                appUser.Name = input.Name;
                appUser.PhoneNumber = input.PhoneNumber;
                if (!string.IsNullOrWhiteSpace(input.PhoneNumber))
                {
                    appUser.UserName = input.PhoneNumber;
                    appUser.Email = input.PhoneNumber + "@student-mail.example";
                }
                else
                {
                    var id = GuidGenerator.Create().ToString().Substring(0, 8);
                    appUser.UserName = id;
                    appUser.Email = id + "@student-mail.example";
                }



                var user = new IdentityUser(
                    GuidGenerator.Create(),
                    appUser.UserName,
                    appUser.Email,
                    CurrentTenant.Id
                );


                (await UserManager.CreateAsync(user)).CheckErrors();
                (await UserManager.AddDefaultRolesAsync(user)).CheckErrors();

                var studentUser = ObjectMapper.Map<IdentityUser, IdentityUserDto>(user);

                (await UserManager.SetPhoneNumberAsync(user, appUser.PhoneNumber)).CheckErrors();

                user.Surname = appUser.Surname;
                user.Name = appUser.Name;
                (await UserManager.UpdateAsync(user)).CheckErrors();

                // Any student already bound to the new user id is unbound and saved first, so each
                // user stays bound to one student.
                var bindStudent = await _studentRepository.FirstOrDefaultAsync(x => x.AppUserId == studentUser.Id);

                if (bindStudent != null)
                {
                    bindStudent.AppUserId = null;
                    await _studentRepository.UpdateAsync(bindStudent);
                    await CurrentUnitOfWork.SaveChangesAsync();
                }

                student.AppUserId = studentUser.Id;
            }

            student = await _studentRepository.UpdateAsync(student, autoSave: true);

            if (student.AppUserId != null)
            {
                var user = await _appUserRepository.GetAsync((Guid)student.AppUserId);
                // Sync runs only when the saved user is the same one bound before the update. A
                // newly created or newly chosen user is left as it is.
                if (user != null && originalStudentUserId != null && user.Id == (Guid)originalStudentUserId)
                {
                    if (user.Surname != student.Surname || user.Name != student.Name)
                    {
                        user.Surname = student.Surname;
                        user.Name = student.Name;
                        (await UserManager.UpdateAsync(user)).CheckErrors();
                    }

                    // When the phone number changes to a non-empty value, the user name and email
                    // are rebuilt from it. The phone number itself is always set, even when it is
                    // cleared. A user name already taken makes CheckErrors throw.
                    if (user.PhoneNumber != student.PhoneNumber)
                    {
                        if (!string.IsNullOrWhiteSpace(student.PhoneNumber))
                        {
                            (await UserManager.SetUserNameAsync(user, student.PhoneNumber)).CheckErrors();
                            (await UserManager.SetEmailAsync(user, student.PhoneNumber + "@student-mail.example")).CheckErrors();
                        }
                        (await UserManager.SetPhoneNumberAsync(user, student.PhoneNumber)).CheckErrors();
                    }



                }
            }


            // Cancelled class rows are deleted first. Then the rows returned by the same
            // positional query with the last argument false are deleted too.
            await _studentClassRepository.DeleteManyAsync(cancelledClasses, autoSave: true);

            var removedClasses = await _studentClassRepository.GetListAsync(
                null, student.Id, null, null, null, null, null, null, null, null, null, false);

            await _studentClassRepository.DeleteManyAsync(removedClasses, autoSave: true);

            await CurrentUnitOfWork.SaveChangesAsync();

            // Registration points are awarded after completion only when this update created a new
            // user. The activation and expiry rules are the same as in CreateAsync.
            CurrentUnitOfWork.OnCompleted(async () =>
            {

                if (input.AppUserId == null && input.IsReCreateUser)
                {
                    var isRewardPointsEnabled = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.Enabled, false);
                    var pointsForRegistration = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.PointsForRegistration, 0);
                    var registrationPointsValidity = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.RegistrationPointsValidity, 0);

                    var activationDelay = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.ActivationDelay, 0);

                    var activationDelayPeriodId = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.ActivationDelayPeriodId, 0);
                    DateTime? activeDateTime = null;
                    if (activationDelay > 0)
                    {
                        var hours = ((RewardPointsActivatingDelayPeriod)activationDelayPeriodId).ToHours(activationDelay);
                        activeDateTime = Clock.Now.AddHours(hours);
                    }
                    DateTime? expiryTime = null;
                    if (registrationPointsValidity > 0)
                    {
                        expiryTime = (activeDateTime ?? Clock.Now).AddDays(registrationPointsValidity);
                    }


                    if (isRewardPointsEnabled && pointsForRegistration > 0)
                    {
                        if (student.AppUserId != null)
                        {
                            await _rewardPointsManager.AddRewardPointsHistoryEntryAsync(
                                student.TenantId,
                                (Guid)student.AppUserId,
                                pointsForRegistration,
                                L["RewardPointsAddedForRegistration"],
                                0m,
                                RewardPointType.Registration,
                                activeDateTime,
                                expiryTime);
                        }
                    }
                }


            });

            // Unlike the created event, this event is published right away, not after completion,
            // and only when a resend is requested.
            if (input.IsReSendRegistrationSms)
            {
                await _distributedEventBus.PublishAsync(new StudentUpdatedEto
                {
                    TenantId = student.TenantId,
                    TenantName = CurrentTenant.Name,
                    StudentId = student.Id,
                    FullName = student.FullName,
                    IsSendSms = input.IsReSendRegistrationSms,
                    PhoneNumber = student.PhoneNumber
                });
            }

            


            // FileIds must not be null here either. New attachments are added alongside the
            // existing ones.
            if (input.FileIds.Count > 0)
            {
                var createInput = new AttachmentCreateBulkDto()
                {
                    EntityId = student.Id,
                    EntityType = "Student",
                    FileIds = input.FileIds
                };

                await CreateAttachmentsAsync(createInput);
            }

           

            return ObjectMapper.Map<Student, StudentDto>(student);
        }

        /// <summary>
        /// Sets a new serial number only when term, grade and class are all set, and otherwise
        /// throws a warning-level error. The update is not auto-saved, so it is persisted when the
        /// unit of work completes.
        /// </summary>
        [Authorize(SchoolPermissions.Students.Edit)]
        public virtual async Task<string> GenerateSerialNumberAsync(Guid id)
        {
            var student = await _studentRepository.GetAsync(id);

            if (student.TermId != null && student.GradeId != null && student.ClassId != null)
            {

                // The manager works out the number from the student's tenant and id.
                var serialNumber = await _studentManager.GetNewSerialNumberAsync(student.TenantId, student.Id);
                student.SerialNumber = serialNumber;
                await _studentRepository.UpdateAsync(student);

                return serialNumber;
            }


            throw new UserFriendlyException(L["FailedGenerateSerialNumber"], logLevel: LogLevel.Warning);
        }


        /// <summary>
        /// Returns the student's row for that class through the manager, scoped to the current
        /// tenant.
        /// </summary>
        public virtual async Task<StudentClassDto> GetStudentClassAsync(Guid studentId, Guid classId)
        {
            var studentClass = await _studentManager.GetStudentClassAsync(CurrentTenant.Id, studentId, classId);
            return ObjectMapper.Map<StudentClass, StudentClassDto>(studentClass);
        }

        /// <summary>
        /// Checks class membership through the manager for the current tenant.
        /// </summary>
        public virtual async Task<bool> IsInClassAsync(Guid studentId, Guid classId)
        {
            return await _studentManager.IsInClassAsync(CurrentTenant.Id, studentId, classId);
        }

        /// <summary>
        /// Adds one attachment per file id and returns every attachment of the entity, not just the
        /// new ones.
        /// </summary>
        [Authorize(SchoolPermissions.Students.Create)]
        public virtual async Task<List<AttachmentDto>> CreateAttachmentsAsync(AttachmentCreateBulkDto input)
        {

            var attachments = new List<Attachment>();
            // Display order counts from 1 in FileIds order and starts again at 1 on each call.
            var displayOrder = 0;
            foreach (var fileId in input.FileIds)
            {
                var fileInfo = await _fileService.GetAsync(fileId);
                displayOrder++;
                // The entity type is always the literal "Student", whatever type the input
                // carries.
                var attachment = new Attachment(GuidGenerator.Create(), fileInfo.FileName, null, "Student", input.EntityId, input.Group, fileInfo.Id, fileInfo.MimeType, displayOrder);
                attachments.Add(attachment);
            }

            await _attachmentRepository.InsertManyAsync(attachments, autoSave: true);

            var getInput = new GetAttachmentsInput()
            {
                EntityId = input.EntityId,
                EntityType = "Student"
            };

            // The positional call reads all of the entity's student attachments without paging.
            var items = await _attachmentRepository.GetListAsync(getInput.FilterText, getInput.Name, getInput.Description, getInput.EntityType, getInput.EntityId, getInput.Group, getInput.FileId, getInput.MimeType, getInput.DisplayOrderMin, getInput.DisplayOrderMax, null, int.MaxValue);

            return ObjectMapper.Map<List<Attachment>, List<AttachmentDto>>(items);
        }


    }
}
