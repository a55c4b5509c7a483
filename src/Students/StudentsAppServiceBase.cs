/*
 * Serves the student records of a school tenant. It supports a paged list in which each row is
 * enriched with points, classes, room, contacts, referrals and leave data; lookup lists for form
 * dropdowns; and create, update and delete operations that can also create and bind an identity
 * account. Creating and updating save the student first and defer class enrollment, reward points
 * and the creation event to a unit-of-work completion callback. Files go through a two-step
 * download: GetDownloadTokenAsync caches a 30-second token that GetFileAsync checks. Uploads store
 * a descriptor row and a blob keyed by the descriptor id. All collaborators are injected into
 * protected fields shared by every method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Content;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;
using System.ComponentModel.DataAnnotations;
using Volo.Abp;
using Volo.Abp.Authorization;
using Zaltavan.School.Permissions;
using Zaltavan.School.Students;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Logging;
using Zaltavan.School.Users;
using Zaltavan.School.Storage;
using System.IO;
using Volo.Abp.BlobStoring;
using Zaltavan.School.Shared;
using Volo.Abp.Caching;
using Zaltavan.School.AppFileDescriptors;
using Zaltavan.School.Classes;
using Zaltavan.School.Attachments;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.BackgroundJobs;
using Zaltavan.School.Emailing;
using Text = System.Text;
using Volo.Abp.BackgroundJobs.Quartz;
using Volo.CmsKit;
using Volo.CmsKit.Tags;
using Volo.CmsKit.Users;
using Zaltavan.School.SchoolGrades;
using Zaltavan.School.RewardPoints;
using Volo.Abp.Settings;
using Zaltavan.School.Bunks;
using Zaltavan.School.Referrals;
using Zaltavan.School.Approvals;
using Zaltavan.School.Contacts;
using Zaltavan.School.Contacts.Exporting;
using Zaltavan.School.Schools;
using Zaltavan.School.Ages;
using Zaltavan.School.Rooms;
using Zaltavan.School.Properties;
using EasyAbp.FileManagement.Files.Dtos;
using EasyAbp.FileManagement.Files;

namespace Zaltavan.School.Students
{

    /// <summary>
    /// ABP does not expose this abstract base as a remote endpoint by itself. Every member needs
    /// the Students.Default permission unless a method attribute adds a stricter one or, as on
    /// GetFileAsync, allows anonymous access.
    /// </summary>
    [RemoteService(IsEnabled = false)]
    [Authorize(SchoolPermissions.Students.Default)]
    public abstract class StudentsAppServiceBase : SchoolAppService
    {
        /// <summary>
        /// Keyed by the token string itself. GetDownloadTokenAsync writes entries that expire 30
        /// seconds after creation, and GetFileAsync reads them back to authorize a download.
        /// </summary>
        protected IDistributedCache<StudentDownloadTokenCacheItem, string> _downloadTokenCache;
        protected IStudentRepository _studentRepository;
        protected StudentManager _studentManager;
        protected IRepository<AppFileDescriptor, Guid> _appFileDescriptorRepository;
        /// <summary>
        /// Blob names are the descriptor Guid in "N" format (32 hex digits, no hyphens), so the
        /// descriptor row and the blob stay linked only through that id.
        /// </summary>
        protected IBlobContainer<StudentFileContainer> _blobContainer;
        protected IRepository<IdentityUser, Guid> _appUserRepository;
        protected IRepository<Zaltavan.School.Terms.Term, Guid> _termRepository;
        protected IRepository<Zaltavan.School.Grades.Grade, Guid> _gradeRepository;
        protected IRepository<Zaltavan.School.Classes.Class, Guid> _classRepository;
        protected IRepository<ContactWay, Guid> _contactWayRepository;
        protected IRepository<SchoolUnit, Guid> _schoolUnitRepository;
        protected IRepository<Age, Guid> _ageRepository;
        protected IRepository<SchoolGrade, Guid> _schoolGradeRepository;
        protected IEntityTagRepository _entityTagRepository;
        protected IRewardPointsManager _rewardPointsManager;
        protected IStudentClassRepository _studentClassRepository;
        protected IBunkRepository _bunkRepository;
        protected IReferralRepository _referralRepository;
        protected IContactPersonRepository _contactPersonRepository;
        protected ILeaveRepository _leaveRepository;
        protected ILeaveSchoolRepository _leaveSchoolRepository;
        protected IStudentClassHistoryRepository _studentClassHistoryRepository;
        protected IAttachmentRepository _attachmentRepository;
        protected IFileAppService _fileService;
        protected IDistributedEventBus _distributedEventBus;
        protected IRoomRepository _roomRepository;
        /// <summary>
        /// Identity account creation, role assignment and name, phone and email changes for student
        /// users all go through this manager, and each result is checked with CheckErrors.
        /// </summary>
        protected IdentityUserManager UserManager { get; }
        protected Zaltavan.School.Students.Exporting.IStudentExcelExporter _studentExcelExporter;
        protected IContactPersonExcelExporter _contactPersonExcelExporter;
        protected ITempFileCacheManager _tempFileCacheManager;
        protected AppFolderOptions _appFolderOptions;
        protected Microsoft.Extensions.Options.IOptions<IdentityOptions> IdentityOptions { get; }
        protected IBackgroundJobManager _backgroundJobManager;
        protected QuartzBackgroundJobManager _quartzBackgroundJobManager;
        protected IDistributedCache<CertificateCreatedCacheItem, CertificateCreatedCacheKey> _certificateCreatedCache;




        /// <summary>
        /// Stores the injected repositories and services in the protected fields that all the
        /// methods below rely on.
        /// </summary>
        public StudentsAppServiceBase(IStudentRepository studentRepository, StudentManager studentManager
               , IDistributedCache<StudentDownloadTokenCacheItem, string> downloadTokenCache
, IRepository<AppFileDescriptor, Guid> appFileDescriptorRepository
               , IBlobContainer<StudentFileContainer> blobContainer
               , IRepository<IdentityUser, Guid> appUserRepository
               , IRepository<Zaltavan.School.Terms.Term, Guid> termRepository
               , IRepository<Zaltavan.School.Grades.Grade, Guid> gradeRepository
               , IRepository<Zaltavan.School.Classes.Class, Guid> classRepository
               , IRepository<ContactWay, Guid> contactWayRepository
               , IRepository<SchoolUnit, Guid> schoolUnitRepository
               , IRepository<Age, Guid> ageRepository
               , IRepository<SchoolGrade, Guid> schoolGradeRepository
               , IEntityTagRepository entityTagRepository
               , IRewardPointsManager rewardPointsManager
               , IStudentClassRepository studentClassRepository
, IBunkRepository bunkRepository, IReferralRepository referralRepository
, IContactPersonRepository contactPersonRepository
, ILeaveRepository leaveRepository
, ILeaveSchoolRepository leaveSchoolRepository
, IStudentClassHistoryRepository studentClassHistoryRepository
, IAttachmentRepository attachmentRepository
, IFileAppService fileService
, IDistributedEventBus distributedEventBus
, IdentityUserManager userManager) { _downloadTokenCache = downloadTokenCache; _studentRepository = studentRepository; _studentManager = studentManager; _appUserRepository = appUserRepository;
            _termRepository = termRepository;
            _gradeRepository = gradeRepository;
            _classRepository = classRepository;
            _contactWayRepository = contactWayRepository;
            _schoolUnitRepository = schoolUnitRepository;
            _ageRepository = ageRepository;
            _schoolGradeRepository = schoolGradeRepository;
            _entityTagRepository = entityTagRepository;
            _rewardPointsManager = rewardPointsManager;
            _studentClassRepository = studentClassRepository;
            _bunkRepository= bunkRepository;
            _referralRepository = referralRepository;
            _contactPersonRepository = contactPersonRepository;
            _leaveRepository = leaveRepository;
            _leaveSchoolRepository = leaveSchoolRepository;
            _studentClassHistoryRepository = studentClassHistoryRepository;
            _attachmentRepository = attachmentRepository;
            _fileService = fileService;
_distributedEventBus = distributedEventBus;

            UserManager = userManager;
            _appFileDescriptorRepository = appFileDescriptorRepository;
            _blobContainer = blobContainer;
        }

        public virtual async Task<PagedResultDto<StudentWithNavigationPropertiesDto>> GetListAsync(GetStudentsInput input)
        {
            // Stays empty when no tag is given, and the same list goes to both the count and the
            // page query so their filters match.
            List<Guid> studentIds = new List<Guid>();
            if (input.TagId != null)
            {
                // Tag links store entity ids as strings, so each one is parsed back to a Guid. A
                // value that is not a Guid makes Guid.Parse throw and fails the whole request.
                var entityIds = await _entityTagRepository.GetEntityIdsFilteredByTagAsync(input.TagId.Value, CurrentTenant.Id);
                foreach (var  entityId in entityIds)
                {
                    studentIds.Add(Guid.Parse(entityId));                    
                }
            }

            // The count and the page query receive the same filter arguments, so TotalCount
            // describes the full filtered set while the page query adds sorting, MaxResultCount
            // and SkipCount.
            var totalCount = await _studentRepository.GetCountAsync(input.FilterText, input.Name, input.Surname, input.SerialNumber, input.PhoneNumber, input.IDNumber, input.Gender, input.CheckInDateMin, input.CheckInDateMax, input.CheckOutDateMin, input.CheckOutDateMax, input.State, input.Nationality, input.IsActive, input.RegisteredResidence, input.Remark, input.BirthdayMin, input.BirthdayMax, input.BunkId, input.DormitoryRoomId, input.ProfessionalCourseAppraisal, input.LiteracyCourseAppraisal, input.FullName, input.PointsBalanceMin, input.PointsBalanceMax, input.AttendingSchool, input.ProcessState, input.AppUserId, input.TermId, input.GradeId, input.ClassId, input.ContactWayId, input.SchoolUnitId, input.AgeId, input.SchoolGradeId, studentIds);
            var items = await _studentRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Name, input.Surname, input.SerialNumber, input.PhoneNumber, input.IDNumber, input.Gender, input.CheckInDateMin, input.CheckInDateMax, input.CheckOutDateMin, input.CheckOutDateMax, input.State, input.Nationality, input.IsActive, input.RegisteredResidence, input.Remark, input.BirthdayMin, input.BirthdayMax, input.BunkId, input.DormitoryRoomId, input.ProfessionalCourseAppraisal, input.LiteracyCourseAppraisal, input.FullName, input.PointsBalanceMin, input.PointsBalanceMax, input.AttendingSchool, input.ProcessState, input.AppUserId, input.TermId, input.GradeId, input.ClassId, input.ContactWayId, input.SchoolUnitId, input.AgeId, input.SchoolGradeId, studentIds, input.Sorting, input.MaxResultCount, input.SkipCount);

            var result = ObjectMapper.Map<List<StudentWithNavigationProperties>, List<StudentWithNavigationPropertiesDto>>(items);
            // Each row triggers several more repository calls (points, classes, bunk, contacts,
            // referrals, leave), so the cost of one page grows with MaxResultCount.
            foreach (var item in result)
            {
                if (item.Student.AppUserId != null)
                {
                    // The balance comes from the reward points ledger of the bound user, not from
                    // the student row. It is copied onto the nested Student DTO so both places
                    // show the same figure. Rows without a user keep whatever the mapper produced.
                    item.PointsBalance = await _rewardPointsManager.GetRewardPointsBalanceAsync(item.Student.AppUserId.Value);
                    item.Student.PointsBalance = item.PointsBalance;
                }


                //班级
                var studentClasses = await _studentClassRepository.GetListAsync(studentId: item.Student.Id, excludeTransferredAway: false, isValid: true);
                // The classes are fetched with isValid true, and excludeTransferredAway false is
                // passed so the repository is not asked to drop transferred-away records.
                item.StudentClasses = ObjectMapper.Map<List<StudentClass>, List<StudentClassDto>>(studentClasses);
                foreach (var studentClass in item.StudentClasses)
                {
                    // Loads each class one by one only to fill its display name. GetAsync throws
                    // if a referenced class no longer exists, which fails the whole list call.
                    var classItem = await _classRepository.GetAsync(studentClass.ClassId);
                    studentClass.ClassName = classItem.DisplayName;
                }

                // Room and bunk names are filled only when both ids are set. The null-conditional
                // access below leaves a name null if the bunk query returns no room or bunk.
                if (item.Student.DormitoryRoomId != null && item.Student.BunkId != null)
                {
                    var roomBunk = await _bunkRepository.GetWithNavigationPropertiesAsync(item.Student.BunkId.Value);
                    var roomBunkDto = ObjectMapper.Map<BunkWithNavigationProperties, BunkWithNavigationPropertiesDto>(roomBunk);
                    item.RoomName = roomBunkDto?.Room?.Name;
                    item.BunkName = roomBunkDto?.Bunk?.Name;
                }
                // 家庭成员
                var contactPersons = await _contactPersonRepository.GetListWithNavigationPropertiesAsync(studentId: item.Student.Id);
                item.ContactPersons = ObjectMapper.Map<List<ContactPersonWithNavigationProperties>, List<ContactPersonWithNavigationPropertiesDto>>(contactPersons);

                // 推荐
                var referrals = await _referralRepository.GetListWithNavigationPropertiesAsync(studentId: item.Student.Id);
                foreach(var referral in referrals)
                {
                    // Each referral's user is loaded separately and attached before mapping, so
                    // the referral DTO carries the referring account.
                    if (referral.Referral.AppUserId != null)
                    {
                        referral.AppUser = await _appUserRepository.GetAsync(referral.Referral.AppUserId.Value);
                    }
                }
                item.Referrals = ObjectMapper.Map<List<ReferralWithNavigationProperties>, List<ReferralWithNavigationPropertiesDto>>(referrals);

                // 获取在校学生的活动的请假

                if (item.Student.State == StudentStatus.InSchool)
                {
                    if (item.Student.AppUserId != null)
                    {
                        // Depends on the numeric order of LeaveStatus. Every state up to and
                        // including Overdue counts as active, and only the newest of those by
                        // creation time is shown.
                        var query = (await _leaveRepository.GetQueryableAsync()).Where(x => x.ApplicantId == item.Student.AppUserId && x.LeaveState <= LeaveStatus.Overdue); // 未发起和已审核且未销假的见面
                        query = query.OrderByDescending(x=>x.CreationTime);
                        var leave = await AsyncExecuter.FirstOrDefaultAsync(query);
                        if (leave != null)
                        {
                            item.ActiveLeave = ObjectMapper.Map<Leave, LeaveDto>(leave);
                        }
                        // 获取请假出校的数据
                    }
                }

                // Depends on the numeric order of StudentStatus. UnCheckOut and every later state
                // get their most recent leave-school record attached.
                if (item.Student.State >= StudentStatus.UnCheckOut)
                {
                    var query = (await _leaveSchoolRepository.GetQueryableAsync()).Where(x => x.StudentId == item.Student.Id);
                    query = query.OrderByDescending(x => x.CreationTime);
                    var leaveSchool = await AsyncExecuter.FirstOrDefaultAsync(query);
                    if (leaveSchool != null)
                    {
                        item.LeaveSchool = ObjectMapper.Map<LeaveSchool, LeaveSchoolDto>(leaveSchool);
                    }
                }
            }

            return new PagedResultDto<StudentWithNavigationPropertiesDto>
            {
                TotalCount = totalCount,
                Items = result
            };
        }


        /// <summary>
        /// Unlike the list, this adds only the bound identity user, mapped to its DTO, on top of
        /// the repository's navigation properties.
        /// </summary>
        public virtual async Task<StudentWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            var item = await _studentRepository.GetWithNavigationPropertiesAsync(id);
            var result = ObjectMapper.Map<StudentWithNavigationProperties, StudentWithNavigationPropertiesDto>(item);

        
            if (result.Student.AppUserId != null)
            {
                var appUser = await _appUserRepository.GetAsync(result.Student.AppUserId.Value);
                result.AppUser = ObjectMapper.Map<IdentityUser, IdentityUserDto>(appUser);
            }

            return result;
        }

        /// <summary>
        /// Returns the plain student without navigation data. The repository GetAsync throws when
        /// the id is unknown.
        /// </summary>
        public virtual async Task<StudentDto> GetAsync(Guid id)
        {
            return ObjectMapper.Map<Student, StudentDto>(await _studentRepository.GetAsync(id));
        }


        /// <summary>
        /// The filter is optional. When it is set it matches user name, name, surname, or surname
        /// followed directly by name, so surname "Li" and name "Wei" match the filter "LiWei".
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input)
        {
            var query = (await _appUserRepository.GetQueryableAsync())
                .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                    x => x.UserName != null && x.UserName.Contains(input.Filter) ||
                         x.Name != null && x.Name.Contains(input.Filter) ||
                         x.Surname != null && x.Surname.Contains(input.Filter) ||
                         (x.Surname != null && x.Name != null && (x.Surname + x.Name).Contains(input.Filter)));

            // Only this page is materialized. The count below runs on the filtered query without
            // paging, so TotalCount covers all matches.
            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<IdentityUser>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<IdentityUser>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        /// <summary>
        /// Matches on Name or DisplayName and applies no ordering, so page order is left to the
        /// database.
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetTermLookupAsync(LookupRequestDto input)
        {
            var query = (await _termRepository.GetQueryableAsync()).WhereIf(
                   !string.IsNullOrWhiteSpace(input.Filter),
                  x => x.Name != null && x.Name.Contains(input.Filter) || x.DisplayName != null && x.DisplayName.Contains(input.Filter));

            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Zaltavan.School.Terms.Term>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Zaltavan.School.Terms.Term>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        /// <summary>
        /// Grades are ordered by Code descending, so the highest code is listed first.
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetGradeLookupAsync(LookupRequestDto input)
        {
            var query = (await _gradeRepository.GetQueryableAsync()).WhereIf(
                   !string.IsNullOrWhiteSpace(input.Filter),
                  x => (x.Name != null && x.Name.Contains(input.Filter)) || 
                  (x.DisplayName != null && x.DisplayName.Contains(input.Filter))).OrderByDescending(x=>x.Code);

            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Zaltavan.School.Grades.Grade>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Zaltavan.School.Grades.Grade>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        /// <summary>
        /// Only active classes are offered, sorted by display name, and the active filter also
        /// applies to TotalCount.
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetClassLookupAsync(LookupRequestDto input)
        {
            var query = (await _classRepository.GetQueryableAsync()).WhereIf(
                   !string.IsNullOrWhiteSpace(input.Filter),
                  x => (x.Name != null && x.Name.Contains(input.Filter)) ||
                  (x.DisplayName != null && x.DisplayName.Contains(input.Filter))).Where(x => x.IsActive == true).OrderBy(x => x.DisplayName);

            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Zaltavan.School.Classes.Class>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Zaltavan.School.Classes.Class>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        /// <summary>
        /// Filters on Name or DisplayName, with the same paging and total-count pattern as the
        /// other lookups.
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetContactWayLookupAsync(LookupRequestDto input)
        {
            var query = (await _contactWayRepository.GetQueryableAsync()).WhereIf(
                   !string.IsNullOrWhiteSpace(input.Filter),
                  x => x.Name != null && x.Name.Contains(input.Filter) || x.DisplayName != null && x.DisplayName.Contains(input.Filter));

            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<ContactWay>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<ContactWay>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        /// <summary>
        /// Matches either the short Name or the FullName, which CreateAsync and UpdateAsync also
        /// use to fill AttendingSchool.
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetSchoolUnitLookupAsync(LookupRequestDto input)
        {
            var query = (await _schoolUnitRepository.GetQueryableAsync()).WhereIf(
                   !string.IsNullOrWhiteSpace(input.Filter),
                  x => (x.Name != null && x.Name.Contains(input.Filter)) ||
                  (x.FullName != null && x.FullName.Contains(input.Filter)));

            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<SchoolUnit>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<SchoolUnit>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        /// <summary>
        /// Ages are ordered by their Value field rather than by name.
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetAgeLookupAsync(LookupRequestDto input)
        {
            var query = (await _ageRepository.GetQueryableAsync()).WhereIf(
                   !string.IsNullOrWhiteSpace(input.Filter),
                  x => (x.Name != null && x.Name.Contains(input.Filter))).OrderBy(x=>x.Value);

            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Age>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Age>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        /// <summary>
        /// School grades are listed in ProcessSequence order.
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetSchoolGradeLookupAsync(LookupRequestDto input)
        {
            var query = (await _schoolGradeRepository.GetQueryableAsync()).WhereIf(
                   !string.IsNullOrWhiteSpace(input.Filter),
                  x => (x.Name != null && x.Name.Contains(input.Filter))).OrderBy(x=>x.ProcessSequence);

            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<SchoolGrade>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<SchoolGrade>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        /// <summary>
        /// Deletes by id only. Related class, contact and attachment rows are not touched here.
        /// </summary>
        [Authorize(SchoolPermissions.Students.Delete)]
        public virtual async Task DeleteAsync(Guid id)
        {
            await _studentRepository.DeleteAsync(id);
        }
        [Authorize(SchoolPermissions.Students.Create)]
        public virtual async Task<StudentDto> CreateAsync(StudentCreateDto input)
        {

            // Mapped first so later steps can overwrite AppUserId, AttendingSchool and TenantId
            // before the single insert.
            var student = ObjectMapper.Map<StudentCreateDto, Student>(input);
            // A user account may be bound to only one student. The first other student already
            // holding this AppUserId is unbound and saved immediately, before the new student is
            // inserted with it.
            if (input.AppUserId != null)
            {
                var boundStudent = await _studentRepository.FirstOrDefaultAsync(x => x.AppUserId == input.AppUserId);
                if (boundStudent != null)
                {
                    boundStudent.AppUserId = null;
                    await _studentRepository.UpdateAsync(boundStudent);
                    await CurrentUnitOfWork.SaveChangesAsync();
                }

            }

            // 如果指定创建学生账号
            if (input.AppUserId == null&& input.IsCreateUser == true)
            {
                var appUser = new Zaltavan.School.Users.AppUserCreateDto();
                appUser.TenantId = CurrentTenant.Id;
                appUser.Surname = input.Surname;
                appUser.Name = input.Name;
                appUser.PhoneNumber = input.PhoneNumber;

                // The phone number becomes the user name, and the email is the phone number plus a
                // fixed domain. Without a phone, the first 8 hex characters of a new Guid are
                // used, for example "3f2a9c1b".
                if (!string.IsNullOrWhiteSpace(input.PhoneNumber))
                {
                    appUser.UserName = input.PhoneNumber;
                    appUser.Email = input.PhoneNumber + "@students.example";
                }
                else
                {
                    var identity = GuidGenerator.Create();
                    var identityN = identity.ToString().Substring(0, 8);
                    appUser.UserName = identityN;
                    appUser.Email = identityN + "@students.example";
                }

                var user = new IdentityUser(
           GuidGenerator.Create(),
           appUser.UserName,
           appUser.Email,
           CurrentTenant.Id
       );
                (await UserManager.CreateAsync(user)).CheckErrors();

                //添加默认角色
                (await UserManager.AddDefaultRolesAsync(user)).CheckErrors();

                // Mapped only to read the new user's Id, which is bound to the student below.
                var studentUser = ObjectMapper.Map<IdentityUser, IdentityUserDto>(user);

                //分配手机号
                (await UserManager.SetPhoneNumberAsync(user, appUser.PhoneNumber)).CheckErrors();
 
                // Surname and name are not part of the IdentityUser constructor, so they are set
                // afterwards and persisted with UpdateAsync.
                user.Surname = appUser.Surname;
                user.Name = appUser.Name;
                (await UserManager.UpdateAsync(user)).CheckErrors();
                student.AppUserId = studentUser.Id;
            }

            // 设置 AttendingSchool 属性
            if (student.SchoolUnitId != null && student.SchoolUnitId != Guid.Empty)
            {
                var schoolUnit = await _schoolUnitRepository.GetAsync(student.SchoolUnitId.Value);
                if (schoolUnit != null)
                {
                    // 优先使用 FullName，如果 FullName 为空则使用 Name
                    student.AttendingSchool = !string.IsNullOrEmpty(schoolUnit.FullName) ? schoolUnit.FullName : schoolUnit.Name;
                }
            }

            student.TenantId= CurrentTenant.Id;

            // autoSave makes the row exist with its final Id before attachments refer to it.
            student = await _studentRepository.InsertAsync(student, autoSave: true);

            //Attachment相关处理
            if (input.FileIds.Count > 0)
            {
                var createInput = new AttachmentCreateBulkDto
                {
                    EntityId = student.Id,
                    EntityType = "Student",
                    FileIds = input.FileIds
                };

                await CreateAttachmentsAsync(createInput);
            }


            // 所有数据库操作都完成后，保存上下文
            await CurrentUnitOfWork.SaveChangesAsync();


        // Everything in this callback runs only after the unit of work has committed. The student
        // is therefore already saved, and a failure in class enrollment, points or event
        // publishing does not roll it back.
        CurrentUnitOfWork.OnCompleted(async () =>
            {
                if (input.ClassId != null)
                {
                    // The enrollment is marked with the NewRegistrationlWithCheckin text. It uses
                    // the student's check-in date, or the current time when none was given, and
                    // the same date goes into the history entry.
                    var studentClass = new StudentClass(
                    GuidGenerator.Create(),
                    student.Id,
                    input.ClassId.Value,
                    true,
                    L["NewRegistrationlWithCheckin"],
                    null,
                    L["NewRegistrationlWithCheckin"],
                    true,
                    0,
                    student.CheckInDate ?? Clock.Now,  // 0 表示报名时正常签到
                    null
                );
                    studentClass.TenantId = student.TenantId;
                    await _studentClassRepository.InsertAsync(studentClass, autoSave: true);

                    // 创建班级变动历史
                    var history = new StudentClassHistory(
                        GuidGenerator.Create(),
                        student.Id,
                        input.ClassId.Value,
                        L["NewRegistrationlWithCheckin"],
                        student.CheckInDate ?? Clock.Now,
                        StudentClassChangeType.Enroll  // 新建班级
                    );
                    history.TenantId = student.TenantId;
                    await _studentClassHistoryRepository.InsertAsync(history, autoSave: true);
                }


       

                // 积分奖励
              var  isRewardPointsEnabled = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.Enabled, defaultValue: false);
                var isRewardPointsEnabledForRegistration = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.EnabledForRegistration, defaultValue: false);
                var pointsForRegistration = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.PointsForRegistration, defaultValue: 0);
                var registrationPointsValidity = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.RegistrationPointsValidity, defaultValue: 0);


                // 激活延迟设置
                var activationDelay = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.ActivationDelay, defaultValue: 0);
                var activationDelayPeriodId = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.ActivationDelayPeriodId, defaultValue: 0);

                DateTime? activationDelayDate = null;
                // With a delay, the points activate later. The delay and its period id are
                // converted to hours, so a conversion returning 48 gives an activation 48 hours
                // from now. Without a delay, activationDelayDate stays null.
                if (activationDelay > 0)
                {
                    // 转换为小时数进行计算
                    var activationDelayHours = ((RewardPointsActivatingDelayPeriod)activationDelayPeriodId).ToHours(activationDelay);
                    activationDelayDate = Clock.Now.AddHours(activationDelayHours);
                }

                //计算积分有效期到期时间（在激活延迟基础上加上有效期天数）
                DateTime? revocationDate = null;
                // Validity counts in days from activation. For example, a 48-hour delay and 30
                // days of validity revoke the points 30 days after that activation time. A
                // validity of 0 leaves revocationDate null.
                if (registrationPointsValidity > 0)
                {
                    // 有效期从激活时间开始计算，如果没有激活延迟则从当前时间开始
                    var baseDate = activationDelayDate ?? Clock.Now;
                    revocationDate = baseDate.AddDays(registrationPointsValidity);
                }

                if (isRewardPointsEnabled && isRewardPointsEnabledForRegistration && pointsForRegistration > 0)
                {
                    // Points need a bound account, so a student created without a user gets no
                    // registration points even when the settings enable them.
                    if (student.AppUserId != null)
                    {
                        await _rewardPointsManager.AddRewardPointsHistoryEntryAsync(
                            tenantId: student.TenantId,
                            appUserId: student.AppUserId.Value,
                            points: pointsForRegistration,
                            entryDescription: L["RewardPointsAddedForRegistration"],
                            multiplier: decimal.Zero,
                            entryType: RewardPointType.Increase,
                            activationDate: activationDelayDate,
                            revocationDate: revocationDate);
                    }

                }
                // 异步发布学生创建事件，外部异常不影响本地保存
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



        [Authorize(SchoolPermissions.Students.Edit)]
        public virtual async Task<StudentDto> UpdateAsync(Guid id, StudentUpdateDto input)
        {
            // Throws if the student does not exist. The original AppUserId is kept so that user
            // syncing later runs only when the binding did not change.
            var student = await _studentRepository.GetAsync(id);

            //记录更新前的学生AppUserId，用于判断是否需要同步更新User信息
            var originalStudentUserId = student.AppUserId;

            // 处理班级安排结果
            var assignedClasses = new List<StudentClass>();
            var cancelledClasses = new List<StudentClass>();

            // Each requested class id is resolved by the student manager into a StudentClass for
            // this student and tenant, both for assignments and for cancellations.
            if(input.AssignedClassIds != null && input.AssignedClassIds.Count > 0)
            {
                foreach (var ci in input.AssignedClassIds)
                {
                    var sc = await _studentManager.GetStudentClassAsync(CurrentTenant.Id, student.Id, ci);
                    assignedClasses.Add(sc);
                }
            }

            if (input.CancelledClassIds != null && input.CancelledClassIds.Count > 0)
            {
                foreach (var ci in input.CancelledClassIds)
                {
                    var sc = await _studentManager.GetStudentClassAsync(CurrentTenant.Id, student.Id, ci);
                    cancelledClasses.Add(sc);
                }
            }
     
            // 检查是否有多个主班级
            if (assignedClasses.Where(c => c.IsMajor).Count() > 1)
            {
                // At most one assigned class may be the major class. The check runs before any
                // class change is applied.
                throw new UserFriendlyException(L["OneStudentOnlyCouldHasOneMajorClass"], logLevel: LogLevel.Warning);
            }

            // Applies the class changes through the domain manager before the student fields are
            // mapped.
            await _studentManager.SetClassesAsync(
              CurrentTenant.Id,
              student,
              assignedClasses,
              cancelledClasses
            );

            // 获取主班级ID
            var majorClassId = assignedClasses.Where(ac => ac.IsMajor).FirstOrDefault()?.ClassId;
        
            // The client's ClassId is ignored. The student's ClassId follows the assigned major
            // class and becomes null when no major class was assigned.
            input.ClassId = majorClassId;

            //假如当前主班级和学期和性别有改变，要把序号置空
            if (student.ClassId != input.ClassId || student.GradeId != input.GradeId || student.TermId != input.TermId || student.Gender!=input.Gender)
            {
                student.SerialNumber = input.SerialNumber = string.Empty;
            }

            // Copies the edited fields onto the tracked entity. The concurrency stamp then makes
            // the save fail if the row was changed by someone else in between.
            ObjectMapper.Map(input, student);
            student.SetConcurrencyStampIfNotNull(input.ConcurrencyStamp);

            // 如果用户信息为空,但参数有创建用户信息
            if (input.AppUserId == null && input.IsReCreateUser == true)
            {
                var appUser = new Zaltavan.School.Users.AppUserCreateDto();
                appUser.TenantId = CurrentTenant.Id;
                appUser.Surname = input.Surname;
                appUser.Name = input.Name;
                appUser.PhoneNumber = input.PhoneNumber;

                if (!string.IsNullOrWhiteSpace(input.PhoneNumber))
                {
                    appUser.UserName = input.PhoneNumber;
                    appUser.Email = input.PhoneNumber + "@students.example";
                }
                else
                {
                    var identity = GuidGenerator.Create();
                    var identityN = identity.ToString().Substring(0, 8);
                    appUser.UserName = identityN;
                    appUser.Email = identityN + "@students.example";
                }

                var user = new IdentityUser(
           GuidGenerator.Create(),
           appUser.UserName,
           appUser.Email,
           CurrentTenant.Id
       );
                (await UserManager.CreateAsync(user)).CheckErrors();

                //添加默认角色
                (await UserManager.AddDefaultRolesAsync(user)).CheckErrors();

                var studentUser = ObjectMapper.Map<IdentityUser, IdentityUserDto>(user);

                //分配手机号
                (await UserManager.SetPhoneNumberAsync(user, appUser.PhoneNumber)).CheckErrors();

                user.Surname = appUser.Surname;
                user.Name = appUser.Name;
                (await UserManager.UpdateAsync(user)).CheckErrors();

                //需要先去掉旧的关联
                var boundStudent = await _studentRepository.FirstOrDefaultAsync(x => x.AppUserId == studentUser.Id);
                if (boundStudent != null)
                {
                    boundStudent.AppUserId = null;
                    await _studentRepository.UpdateAsync(boundStudent);
                    await CurrentUnitOfWork.SaveChangesAsync();
                }
            
                student.AppUserId = studentUser.Id;
            }

            // 设置 AttendingSchool 属性
            if (student.SchoolUnitId != null && student.SchoolUnitId != Guid.Empty)
            {
                var schoolUnit = await _schoolUnitRepository.GetAsync(student.SchoolUnitId.Value);
                if (schoolUnit != null)
                {
                    // 优先使用 FullName，如果 FullName 为空则使用 Name
                    student.AttendingSchool = !string.IsNullOrEmpty(schoolUnit.FullName) ? schoolUnit.FullName : schoolUnit.Name;
                }
            }

            // autoSave writes the student row now, before the account sync and class cleanup that
            // follow.
            student = await _studentRepository.UpdateAsync(student, autoSave: true);

            // 如果学生有关联的AppUser，且AppUserId没有发生变化，则同步更新User信息
            if (student.AppUserId != null)
            {
                var user = await _appUserRepository.GetAsync(student.AppUserId.Value);
                // Account fields are synced only when the student is still bound to the same user
                // it had before the update. A newly created or newly supplied account is left as
                // it is.
                if (user != null && originalStudentUserId != null && user.Id == originalStudentUserId.Value)
                {
                    // 同步更新User的Surname和Name（如果发生变化）
                    if (user.Surname != student.Surname || user.Name != student.Name)
                    {
                        user.Surname = student.Surname;
                        user.Name = student.Name;
                        (await UserManager.UpdateAsync(user)).CheckErrors();
                    }

                    // 同步更新User的PhoneNumber（如果发生变化）
                    if (user.PhoneNumber != student.PhoneNumber)
                    {
                        // When the phone number is non-empty it also becomes the user name and the
                        // email prefix, like at creation. The phone number itself is updated even
                        // when it is empty.
                        if (!string.IsNullOrWhiteSpace(student.PhoneNumber))
                        {
                            (await UserManager.SetUserNameAsync(user, student.PhoneNumber)).CheckErrors();
                            (await UserManager.SetEmailAsync(user, student.PhoneNumber + "@students.example")).CheckErrors();
                        }
                        (await UserManager.SetPhoneNumberAsync(user, student.PhoneNumber)).CheckErrors();

                    }
                }
            }

            // Cancelled enrollments are deleted first, then every enrollment the repository
            // reports as invalid for this student is removed.
            await _studentClassRepository.DeleteManyAsync(cancelledClasses, autoSave: true);

            var studentClasses = await _studentClassRepository.GetListAsync(studentId: student.Id, isValid: false);

            await _studentClassRepository.DeleteManyAsync(studentClasses, autoSave: true);

            await CurrentUnitOfWork.SaveChangesAsync();

            // Registration points are granted after commit only when this update created a new
            // account, with the same settings and date calculation as in CreateAsync.
            CurrentUnitOfWork.OnCompleted(async () =>
            {
                if (input.AppUserId == null && input.IsReCreateUser == true)
                {
                    // 积分奖励
                    var isRewardPointsEnabled = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.Enabled, defaultValue: false);
                    var isRewardPointsEnabledForRegistration = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.EnabledForRegistration, defaultValue: false);
                    var pointsForRegistration = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.PointsForRegistration, defaultValue: 0);
                    var registrationPointsValidity = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.RegistrationPointsValidity, defaultValue: 0);

                    // 激活延迟设置
                    var activationDelay = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.ActivationDelay, defaultValue: 0);
                    var activationDelayPeriodId = await SettingProvider.GetAsync(SchoolSettings.RewardPoints.ActivationDelayPeriodId, defaultValue: 0);

                 
                    DateTime? activationDelayDate = null;
                    if (activationDelay > 0)
                    {
                        // 转换为小时数进行计算
                        var activationDelayHours = ((RewardPointsActivatingDelayPeriod)activationDelayPeriodId).ToHours(activationDelay);
                        activationDelayDate = Clock.Now.AddHours(activationDelayHours);
                    }

                    // 计算积分有效期到期时间（在激活延迟基础上加上有效期天数）
                    DateTime? revocationDate = null;
                    if (registrationPointsValidity > 0)
                    {
                        // 有效期从激活时间开始计算，如果没有激活延迟则从当前时间开始
                        var baseDate = activationDelayDate ?? Clock.Now;
                        revocationDate = baseDate.AddDays(registrationPointsValidity);
                    }

                    if (isRewardPointsEnabled && isRewardPointsEnabledForRegistration && pointsForRegistration > 0)
                    {
                        if (student.AppUserId != null)
                        {
                            await _rewardPointsManager.AddRewardPointsHistoryEntryAsync(
                                tenantId: student.TenantId,
                                appUserId: student.AppUserId.Value,
                                points: pointsForRegistration,
                                entryDescription: L["RewardPointsAddedForRegistration"],
                                multiplier: decimal.Zero,
                                entryType: RewardPointType.Increase,
                                activationDate: activationDelayDate,
                                revocationDate: revocationDate);
                        }

                    }
                }
            });

            // Unlike the creation event, this event is published right away rather than after
            // commit, and only when a resend of the registration SMS is requested.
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
            //Attachment相关处理
            if (input.FileIds.Count > 0)
            {
                var createInput = new AttachmentCreateBulkDto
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
        /// Anonymous access is allowed, so the cached token is the only check. The token must exist
        /// and equal the stored value, and it is not removed after use, so it keeps working until
        /// it expires after 30 seconds.
        /// </summary>
        [AllowAnonymous]
        public virtual async Task<IRemoteStreamContent> GetFileAsync(GetFileInput input)
        {
            var token = await _downloadTokenCache.GetAsync(input.DownloadToken);
            if (token == null || input.DownloadToken != token.Token)
            {
                throw new AbpAuthorizationException("Invalid download token: " + input.DownloadToken);
            }

            var fileDescriptor = await _appFileDescriptorRepository.GetAsync(input.FileId);
            // The blob is looked up by the descriptor id in "N" format, which matches the key
            // written by UploadFileAsync.
            var stream = await _blobContainer.GetAsync(fileDescriptor.Id.ToString("N"));

            return new RemoteStreamContent(stream, fileDescriptor.Name, fileDescriptor.MimeType);
        }

        /// <summary>
        /// The descriptor row is inserted first to obtain the id. The stream is then stored under
        /// that id in "N" format, and the returned DTO gives callers the id to use with
        /// GetFileAsync.
        /// </summary>
        public virtual async Task<AppFileDescriptorDto> UploadFileAsync(IRemoteStreamContent input)
        {
            var fileDescriptor = await _appFileDescriptorRepository.InsertAsync(
                       new Zaltavan.School.AppFileDescriptors.AppFileDescriptor(
                                    id: GuidGenerator.Create(),
                                    name: input.FileName,
                                    mimeType: input.ContentType
                       )
           );

            await _blobContainer.SaveAsync(
                         fileDescriptor.Id.ToString("N"),
                         input.GetStream()
            );

            return ObjectMapper.Map<Zaltavan.School.AppFileDescriptors.AppFileDescriptor, AppFileDescriptorDto>(
                fileDescriptor
            );
        }

        public virtual async Task<DownloadTokenResultDto> GetDownloadTokenAsync()
        {
            // The token is a random Guid written as 32 hex digits. It serves as both the cache key
            // and the stored value that GetFileAsync compares.
            var token = Guid.NewGuid().ToString("N");

            await _downloadTokenCache.SetAsync(
                token,
                new StudentDownloadTokenCacheItem { Token = token },
                new DistributedCacheEntryOptions
                {
                    AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(30)
                });

            return new DownloadTokenResultDto
            {
                Token = token
            };
        }


        /// <summary>
        /// 批量创建学生附件
        /// </summary>
        /// <param name="input">批量创建附件的输入参数</param>
        /// <returns>创建的附件列表</returns>
        [Authorize(SchoolPermissions.Students.Create)]
        public virtual async Task<List<AttachmentDto>> CreateAttachmentsAsync(AttachmentCreateBulkDto input)
        {
            // displayOrder starts again at 1 on every call, so files added by a later call get
            // order numbers that overlap earlier ones.
            var attachments = new List<Attachment>();
            var displayOrder = 0;

            // Each file id is resolved through the file service to obtain its name and MIME type.
            // The order of FileIds sets the display order, for example three ids get 1, 2 and 3.
            foreach (var fileId in input.FileIds)
            {
                // 获取文件信息
                var file = await _fileService.GetAsync(fileId);
                displayOrder++;
                // 创建附件实体
                var attachment = new Attachment(
                    id: GuidGenerator.Create(),
                    name: file.FileName,
                    description: null,
                    entityType: "Student",
                    entityId: input.EntityId,
                    group: input.Group,
                    fileId: file.Id,
                    mimeType: file.MimeType,
                    displayOrder: displayOrder
                );

                attachments.Add(attachment);
            }

            // All new attachments are inserted in one batch. The entity type is always "Student",
            // whatever the input says.
            await _attachmentRepository.InsertManyAsync(attachments, autoSave: true);

            // 返回创建的附件信息
            var getInput = new GetAttachmentsInput
            {
                EntityId = input.EntityId,
                EntityType = "Student"
            };
            // The list is reloaded by entity id and type, so the result contains every attachment
            // of the student, not only the ones just created.
            var attachmentsReturn = await _attachmentRepository.GetListAsync(
             getInput.FilterText, getInput.Name, getInput.Description, getInput.EntityType,
             getInput.EntityId, getInput.Group, getInput.FileId, getInput.MimeType,
             getInput.DisplayOrderMin, getInput.DisplayOrderMax);

            return ObjectMapper.Map<List<Attachment>, List<AttachmentDto>>(attachmentsReturn);
        }
    }
}
