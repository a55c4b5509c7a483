/*
 * Extends the student application service with room lookups, Excel import and export, serial
 * number generation and certificate image rendering. The two exports and the certificate batch
 * select students the same way: an optional tag narrows the set to tagged entity ids, paging is
 * forced to cover every match, and the repository's navigation-property query loads the rows.
 * Certificates are drawn with ImageSharp from templates, image names and fonts taken from settings
 * and the configured folders. Each certificate is written under
 * ImagesFolder/certificates/{tenant}/{batch}. Batches above 20 students go to a background job
 * with per-student cache markers. Smaller batches are rendered inline, zipped and stored in the
 * temporary file cache for download.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Authorization;
using Volo.Abp.BackgroundJobs;
using Volo.Abp.Caching;
using Volo.Abp.Content;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Guids;
using Volo.Abp.Identity;
using Volo.Abp.Timing;
using Volo.Abp.Users;
using Volo.Abp.BlobStoring;
using Volo.Abp.Settings;
using EasyAbp.FileManagement.Files;

using Zaltavan.School.Shared;
using Zaltavan.School.Permissions;
using Zaltavan.School.Students;
using Zaltavan.School.Students.Exporting;
using Zaltavan.School.Contacts;
using Zaltavan.School.Contacts.Exporting;
using Zaltavan.School.Approvals;
using Zaltavan.School.Bunks;
using Zaltavan.School.Referrals;
using Zaltavan.School.RewardPoints;
using Zaltavan.School.Storage;
using Zaltavan.School.Classes;
using Zaltavan.School.Grades;
using Zaltavan.School.Terms;
using Zaltavan.School.Students.BackgroundJobs;
using Volo.CmsKit.Tags;
using SixLabors.ImageSharp;
using MiniExcelLibs.OpenXml;
using MiniExcelLibs;
using Zaltavan.School.Ages;
using Volo.Abp.Threading;
using Zaltavan.School.Rooms;
using SixLabors.ImageSharp.Processing;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.Fonts;
using Zaltavan.School.Attachments;
using MiniExcelLibs.Attributes;
using Zaltavan.School.SchoolGrades;
using Zaltavan.School.Schools;

namespace Zaltavan.School.Students
{
    /// <summary>
    /// Repositories and managers such as _studentRepository, _studentManager and
    /// _rewardPointsManager are held by StudentsAppServiceBase and filled through the base
    /// constructor call. The fields declared here serve only the extra members of this class.
    /// </summary>
    public class StudentsAppService : StudentsAppServiceBase, IStudentsAppService
    {
        protected IOptions<IdentityOptions> IdentityOptions { get; }

        private readonly IRoomRepository _roomRepository;
        private readonly IStudentExcelExporter _studentExcelExporter;
        private readonly IContactPersonExcelExporter _contactPersonExcelExporter;
        private readonly ITempFileCacheManager _tempFileCacheManager;
        /// <summary>
        /// Supplies ImagesFolder and FontsFolder. Every certificate image, batch folder, zip and
        /// notice file is placed beneath ImagesFolder/certificates/{tenant}, and font files are
        /// read from FontsFolder.
        /// </summary>
        private readonly AppFolderOptions _appFolderOptions;
        private readonly IBackgroundJobManager _backgroundJobManager;
        private readonly Volo.Abp.BackgroundJobs.Quartz.QuartzBackgroundJobManager _quartzBackgroundJobManager;
        /// <summary>
        /// Keyed by student id plus batch name. Each entry is added with Created = false when a
        /// large certificate batch is queued, and it expires 24 hours later.
        /// </summary>
        private readonly IDistributedCache<CertificateCreatedCacheItem, CertificateCreatedCacheKey> _certificateCreatedCache;
        /// <summary>
        /// The same cache instance is also passed to the base constructor. In this class it
        /// validates anonymous requests for the import template.
        /// </summary>
        private readonly IDistributedCache<StudentDownloadTokenCacheItem, string> _downloadTokenCache;
        /// <summary>
        /// Supplies the certificate description templates, background and stamp image names, serial
        /// number format and issuing authority, all read on every CreateCertificateAsync call.
        /// </summary>
        private readonly Volo.Abp.Settings.ISettingProvider _settingProvider;
        public StudentsAppService(
            IStudentRepository studentRepository,
            StudentManager studentManager,
            IDistributedCache<StudentDownloadTokenCacheItem, string> downloadTokenCache,
            IRepository<AppFileDescriptors.AppFileDescriptor, Guid> appFileDescriptorRepository,
            IBlobContainer<StudentFileContainer> blobContainer,
            IRepository<Volo.Abp.Identity.IdentityUser, Guid> appUserRepository,
            IRepository<Term, Guid> termRepository,
            IRepository<Grade, Guid> gradeRepository,
            IRepository<Class, Guid> classRepository,
            IRepository<ContactWay, Guid> contactWayRepository,
            IRepository<Schools.SchoolUnit, Guid> schoolUnitRepository,
            IRepository<Age, Guid> ageRepository,
            IRepository<SchoolGrades.SchoolGrade, Guid> schoolGradeRepository,
            IEntityTagRepository entityTagRepository,
            IRewardPointsManager rewardPointsManager,
            IStudentClassRepository studentClassRepository,
            IBunkRepository bunkRepository,
            IReferralRepository referralRepository,
            IContactPersonRepository contactPersonRepository,
            ILeaveRepository leaveRepository,
            ILeaveSchoolRepository leaveSchoolRepository,
            IStudentClassHistoryRepository studentClassHistoryRepository,
            IAttachmentRepository attachmentRepository,
            IFileAppService fileService,
            IDistributedEventBus distributedEventBus,
            IdentityUserManager userManager,
            IRoomRepository roomRepository,
            IStudentExcelExporter studentExcelExporter,
            IContactPersonExcelExporter contactPersonExcelExporter,
            IDistributedCache<CertificateCreatedCacheItem, CertificateCreatedCacheKey> certificateCreatedCache,
            ITempFileCacheManager tempFileCacheManager,
            IOptions<AppFolderOptions> appFolderOptions,
            IBackgroundJobManager backgroundJobManager,
            Volo.Abp.BackgroundJobs.Quartz.QuartzBackgroundJobManager quartzBackgroundJobManager,
            Volo.Abp.Settings.ISettingProvider settingProvider,
            IOptions<IdentityOptions> identityOptions) : base(studentRepository, studentManager, downloadTokenCache, appFileDescriptorRepository, blobContainer, appUserRepository, termRepository, gradeRepository, classRepository, contactWayRepository, schoolUnitRepository, ageRepository, schoolGradeRepository, entityTagRepository, rewardPointsManager, studentClassRepository, bunkRepository, referralRepository, contactPersonRepository, leaveRepository, leaveSchoolRepository, studentClassHistoryRepository, attachmentRepository, fileService, distributedEventBus, userManager)
        {
            _roomRepository = roomRepository;
            _studentExcelExporter = studentExcelExporter;
            _contactPersonExcelExporter = contactPersonExcelExporter;
            _tempFileCacheManager = tempFileCacheManager;
            _appFolderOptions = appFolderOptions.Value;
            _backgroundJobManager = backgroundJobManager;
            _quartzBackgroundJobManager = quartzBackgroundJobManager;
            _certificateCreatedCache = certificateCreatedCache;
            _downloadTokenCache = downloadTokenCache;
            _settingProvider = settingProvider;
            IdentityOptions = identityOptions;
            // Sets the resource behind L, so the localized error messages, the notice text and the
            // date format string used below all come from SchoolResource.
            LocalizationResource = typeof(Localization.SchoolResource);
        }

        /// <summary>
        /// 获取房间关联查找列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns>房间关联查找列表</returns>
        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetRoomLookupAsync(LookupRequestDto input)
        {
            // The filter is a substring match on Name. Rooms with a null Name are excluded only
            // when a filter is given; with a blank filter every room qualifies.
            var query = (await _roomRepository.GetQueryableAsync())
                .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                    x => x.Name != null && x.Name.Contains(input.Filter));

            // The page is taken from the filtered query, while TotalCount counts that same
            // filtered query without paging. A filter matching 35 rooms with SkipCount 0 and
            // MaxResultCount 10 returns 10 items and TotalCount 35.
            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Room>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Room>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        /// <summary>
        /// 通过AppUserId获取详情
        /// </summary>
        /// <param name="id"></param>
        /// <returns>详情</returns>
        public virtual async Task<StudentDto> GetByUserAsync(Guid id)
        {
            // Matches on the linked identity user id, not the student id, and takes the first
            // student found. When no student matches, the null entity goes straight to the mapper.
            var query = (await _studentRepository.GetQueryableAsync())
                .Where(s => s.AppUserId == id);
            var entity = await AsyncExecuter.FirstOrDefaultAsync(query);
            return ObjectMapper.Map<Student, StudentDto>(entity);
        }

        /// <summary>
        /// 按模糊条件获取列表
        /// </summary>
        /// <param name="input">查询输入</param>
        /// <returns>The list to excel async.</returns>
        public virtual async Task<FileDto> GetListToExcelAsync(GetStudentsInput input)
        {
            // Tag ids come back as strings and each is parsed as a Guid, so any id that is not a
            // Guid makes Guid.Parse throw FormatException and ends the export. Without a TagId the
            // list stays empty and is passed to the repository as is.
            List<Guid> studentIds = new List<Guid>();
            if (input.TagId.HasValue)
            {
                var ids = await _entityTagRepository.GetEntityIdsFilteredByTagAsync(input.TagId.Value, CurrentTenant.Id);
                foreach (var id in ids)
                {
                    studentIds.Add(Guid.Parse(id));
                }
            }

            // Overwrites the caller's paging in place so the export covers every matching student
            // rather than one page.
            input.MaxResultCount = int.MaxValue;
            input.SkipCount = 0;

            // Arguments are positional and must follow the repository signature exactly. The same
            // call is repeated in GetContactPersonListToExcelAsync and
            // GetStudentCertificatesAsync, so a change to the signature needs all three updated.
            var lookupData = await _studentRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Name, input.Surname, input.SerialNumber, input.PhoneNumber, input.IDNumber, input.Gender, input.CheckInDateMin, input.CheckInDateMax, input.CheckOutDateMin, input.CheckOutDateMax, input.State, input.Nationality, input.IsActive, input.RegisteredResidence, input.Remark, input.BirthdayMin, input.BirthdayMax, input.BunkId, input.DormitoryRoomId, input.ProfessionalCourseAppraisal, input.LiteracyCourseAppraisal, input.FullName, input.PointsBalanceMin, input.PointsBalanceMax, input.AttendingSchool, input.ProcessState, input.AppUserId, input.TermId, input.GradeId, input.ClassId, input.ContactWayId, input.SchoolUnitId, input.AgeId, input.SchoolGradeId, studentIds, input.Sorting, input.MaxResultCount, input.SkipCount);

            var result = ObjectMapper.Map<List<StudentWithNavigationProperties>, List<StudentWithNavigationPropertiesDto>>(lookupData);
            foreach (var item in result)
            {
                // Students without a linked user keep the PointsBalance set by the mapper. All
                // others get their live balance from the reward points manager, one call per
                // student.
                if (item.Student.AppUserId != null)
                {
                    item.PointsBalance = await _rewardPointsManager.GetRewardPointsBalanceAsync(item.Student.AppUserId.Value);
                }

                //查找班级ID列表
                List<StudentClass> studentClasses = await _studentClassRepository.GetListAsync(studentId: item.Student.Id, isDismiss: false, isEnabled: true);
                // Only memberships that are enabled and not dismissed are loaded. Each class name
                // is then filled by its own GetAsync, which throws if a ClassId has no matching
                // class row.
                item.StudentClasses = ObjectMapper.Map<List<StudentClass>, List<StudentClassDto>>(studentClasses);

                foreach (var studentClass in item.StudentClasses)
                {
                    var classItem = await _classRepository.GetAsync(studentClass.ClassId);
                    studentClass.ClassName = classItem.DisplayName;
                }
            }
            // The fully enriched list, with balances and class names, is handed to the exporter,
            // which builds the returned file.
            return await _studentExcelExporter.ExportToFile(result);
        }

        /// <summary>
        /// Selects students exactly as GetListToExcelAsync does, but exports the contact people of
        /// those students instead of the students themselves.
        /// </summary>
        public virtual async Task<FileDto> GetContactPersonListToExcelAsync(GetStudentsInput input)
        {
            List<Guid> studentIds = new List<Guid>();
            if (input.TagId.HasValue)
            {
                var ids = await _entityTagRepository.GetEntityIdsFilteredByTagAsync(input.TagId.Value, CurrentTenant.Id);
                foreach (var id in ids)
                {
                    studentIds.Add(Guid.Parse(id));
                }
            }

            input.MaxResultCount = int.MaxValue;
            input.SkipCount = 0;

            var lookupData = await _studentRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Name, input.Surname, input.SerialNumber, input.PhoneNumber, input.IDNumber, input.Gender, input.CheckInDateMin, input.CheckInDateMax, input.CheckOutDateMin, input.CheckOutDateMax, input.State, input.Nationality, input.IsActive, input.RegisteredResidence, input.Remark, input.BirthdayMin, input.BirthdayMax, input.BunkId, input.DormitoryRoomId, input.ProfessionalCourseAppraisal, input.LiteracyCourseAppraisal, input.FullName, input.PointsBalanceMin, input.PointsBalanceMax, input.AttendingSchool, input.ProcessState, input.AppUserId, input.TermId, input.GradeId, input.ClassId, input.ContactWayId, input.SchoolUnitId, input.AgeId, input.SchoolGradeId, studentIds, input.Sorting, input.MaxResultCount, input.SkipCount);

            List<ContactPersonWithNavigationProperties> contactPeople = new List<ContactPersonWithNavigationProperties>();
            // Null rows are skipped. Each remaining student triggers its own contact query, and
            // the results are appended in student order, so contacts of the same student stay
            // together.
            foreach (var item in lookupData)
            {
                if (item != null)
                {
                    // Only StudentId and MaxResultCount are set. Every other filter keeps the
                    // default of a fresh GetContactPersonsInput, so all contacts of the student
                    // are returned.
                    var getInput = new GetContactPersonsInput();
                    getInput.StudentId = item.Student.Id;
                    getInput.MaxResultCount = int.MaxValue;
                    var contactPersons = await _contactPersonRepository.GetListWithNavigationPropertiesAsync(getInput.FilterText, getInput.Name, getInput.Surname, getInput.FullName, getInput.ContactPersonType, getInput.PhoneNumber, getInput.Description, getInput.IsPrimary, getInput.DisplayOrderMin, getInput.DisplayOrderMax, getInput.StudentId, getInput.Sorting, getInput.MaxResultCount, getInput.SkipCount);
                    contactPeople.AddRange(contactPersons);
                }
            }

            var result = ObjectMapper.Map<List<ContactPersonWithNavigationProperties>, List<ContactPersonWithNavigationPropertiesDto>>(contactPeople);

            return _contactPersonExcelExporter.ExportToFile(result);
        }

        /// <summary>
        /// Requires the student Edit permission because it overwrites the stored serial number.
        /// </summary>
        [Authorize(SchoolPermissions.Students.Edit)]
        public virtual async Task<string> GenerateSerialNumberAsync(Guid id)
        {
            var student = await _studentRepository.GetAsync(id);

            // A serial number is issued only when term, grade and class are all assigned.
            // Otherwise a localized error is thrown and nothing is changed.
            if (!student.TermId.HasValue || !student.GradeId.HasValue || !student.ClassId.HasValue)
            {
                throw new UserFriendlyException(L["FailedGenerateSerialNumber"]);
            }

            // The manager derives the number from the tenant and the student. The entity is then
            // updated, so the stored and returned values match and any earlier serial number is
            // replaced.
            var serialNumber = await _studentManager.GetNewSerialNumberAsync(student.TenantId, student.Id);
            student.SerialNumber = serialNumber;
            await _studentRepository.UpdateAsync(student);

            return serialNumber;
        }

        public virtual async Task<StudentClassDto> GetStudentClassAsync(Guid studentId, Guid classId)
        {
            // Tenant-scoped through the manager, using the current tenant id, which is null for
            // the host. IsInClassAsync below uses the same scoping.
            var entity = await _studentManager.GetStudentClassAsync(CurrentTenant.Id, studentId, classId);

            return ObjectMapper.Map<StudentClass, StudentClassDto>(entity);
        }

        /// <summary>
        /// Is in class.
        /// </summary>
        /// <returns>是否已加入班级</returns>
        /// <param name="studentId">Student identifier.</param>
        /// <param name="classId">Class identifier.</param>
        public virtual async Task<bool> IsInClassAsync(Guid studentId, Guid classId)
        {
            return await _studentManager.IsInClassAsync(CurrentTenant.Id, studentId, classId);
        }

        /// <summary>
        ///  获取导入Excel文件模板
        /// </summary>
        /// <param name="input"></param>
        /// <returns>Import student sample excel file async.</returns>
        [AllowAnonymous]
        public virtual async Task<IRemoteStreamContent> GetImportStudentSampleExcelFileAsync(StudentExcelDownloadDto input)
        {
            // The endpoint is anonymous, so access depends on the token alone. It must exist in
            // the download token cache and equal the cached Token; a missing or mismatched token
            // throws AbpAuthorizationException.
            var cacheItem = await _downloadTokenCache.GetAsync(input.DownloadToken);
            if (cacheItem == null || input.DownloadToken != cacheItem.Token)
            {
                throw new AbpAuthorizationException("Invalid download token: " + input.DownloadToken);
            }

            // Table styling is switched off so the template is a plain sheet with only headers and
            // cells.
            var configuration = new OpenXmlConfiguration()
            {
                TableStyles = TableStyles.None
            };

            // One empty row is written with printHeader, so the file carries the StudentExcelDto
            // column headers that CreateByExcelImportAsync reads back.
            var studentSourceData = new StudentExcelDto[] {
                new StudentExcelDto(),
            };

            // The stream is not disposed here because RemoteStreamContent hands it on to the
            // response. Rewinding to position 0 is required; otherwise reading starts at the end
            // and yields nothing.
            var memoryStream = new MemoryStream();
            await memoryStream.SaveAsAsync(studentSourceData, printHeader: true, configuration: configuration);
            memoryStream.Seek(0, SeekOrigin.Begin);
            return new RemoteStreamContent(memoryStream, "ImportStudentSampleExcelFile.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        }

        /// <summary>
        /// 创建
        /// </summary>
        /// <param name="input">导入的学生列表</param>
        [Authorize(SchoolPermissions.Students.Create)]
        public virtual async Task<int> CreateByImportAsync(List<StudentCreateDto> input)
        {
            // Maps and inserts every row in a single call, with autoSave so the rows are flushed
            // before the count is returned. No truncation or defaulting is applied here, unlike
            // CreateByExcelImportAsync.
            var students = ObjectMapper.Map<List<StudentCreateDto>, List<Student>>(input);

            await _studentRepository.InsertManyAsync(students, autoSave: true);

            return students.Count;
        }

        /// <summary>
        /// 创建
        /// </summary>
        /// <param name="input">导入的Excel文件</param>
        [Authorize(SchoolPermissions.Students.Create)]
        public virtual async Task<int> CreateByExcelImportAsync(ImportFileInput input)
        {
            // The using block disposes the uploaded content stream when the import finishes or
            // throws.
            using (Stream stream = input.Content)
            {
                List<StudentCreateDto> students = new List<StudentCreateDto>();

                // Rows are read into StudentExcelDto by header, matching the layout of the
                // template from GetImportStudentSampleExcelFileAsync.
                var importRows = stream.Query<StudentExcelDto>();

                // Sets the batch count for the insert loop. pageCount is rowCount / 100, set only
                // above 100 rows, and the loop runs pageCount + 1 times. 250 rows give pageCount 2
                // and batches of 100, 100 and 50. 100 rows give pageCount 0 and one batch of 100.
                // 200 rows give three passes, the last with an empty list.
                int rowCount = importRows.Count();
                int pageSize = 100;
                int pageCount = 0;
                if (rowCount > pageSize)
                {
                    pageCount = rowCount / pageSize;
                }

                foreach (var item in importRows)
                {
                    // Name falls back to FullName when it is blank. RegisteredResidence and Remark
                    // are cut to their StudentConsts maximum lengths, so a 600-character remark
                    // with a 500 limit keeps its first 500 characters. Other fields pass through
                    // unchanged.
                    var createInput = new StudentCreateDto()
                    {
                        Name = string.IsNullOrWhiteSpace(item.Name) ? item.FullName : item.Name,
                        Surname = item.Surname,
                        FullName = item.FullName,
                        PhoneNumber = item.PhoneNumber,
                        SerialNumber = item.SerialNumber,
                        IDNumber = item.IDNumber,
                        Gender = item.Gender,
                        CheckInDate = item.CheckInDate,
                        CheckOutDate = item.CheckOutDate,
                        State = item.State,
                        Nationality = item.Nationality,
                        IsActive = item.IsActive,
                        RegisteredResidence = item.RegisteredResidence?.Length > StudentConsts.RegisteredResidenceMaxLength ? item.RegisteredResidence?.Substring(0, StudentConsts.RegisteredResidenceMaxLength) : item.RegisteredResidence,
                        Remark = item.Remark?.Length > StudentConsts.RemarkMaxLength ? item.Remark?.Substring(0, StudentConsts.RemarkMaxLength) : item.Remark,
                        Birthday = item.Birthday,
                        ProfessionalCourseAppraisal = item.ProfessionalCourseAppraisal,
                        LiteracyCourseAppraisal = item.LiteracyCourseAppraisal,
                    };
                    students.Add(createInput);
                }

                var entities = ObjectMapper.Map<List<StudentCreateDto>, List<Student>>(students);

                #region 批量导入

                // Skip and Take walk the mapped entities in file order, and each slice is inserted
                // and saved before the next one is taken.
                for (int i = 0; i < pageCount + 1; i++)
                {
                    var studentEntities = entities.Skip(i * pageSize).Take(pageSize).ToList();
                    await _studentRepository.InsertManyAsync(studentEntities, autoSave: true);
                }

                #endregion

                // Returns the number of parsed rows, which is the number of entities handed to the
                // batches.
                return students.Count;
            }
        }

        /// <summary>
        /// 批量创建证书
        /// </summary>
        /// <param name="input"></param>
        /// <returns>证书压缩包或提示文件</returns>
        [Authorize(SchoolPermissions.Students.Create)]
        public virtual async Task<FileDto> GetStudentCertificatesAsync(GetStudentCertificatesInput input)
        {
            // Uses the same tag filter as the exports. The studentIds list is reused below for the
            // background job payload.
            List<Guid> studentIds = new List<Guid>();
            if (input.TagId.HasValue)
            {
                var ids = await _entityTagRepository.GetEntityIdsFilteredByTagAsync(input.TagId.Value, CurrentTenant.Id);
                foreach (var id in ids)
                {
                    studentIds.Add(Guid.Parse(id));
                }
            }

            // Forces every matching student into the batch, changing the caller's input object in
            // place.
            input.MaxResultCount = int.MaxValue;
            input.SkipCount = 0;

            var lookupData = await _studentRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Name, input.Surname, input.SerialNumber, input.PhoneNumber, input.IDNumber, input.Gender, input.CheckInDateMin, input.CheckInDateMax, input.CheckOutDateMin, input.CheckOutDateMax, input.State, input.Nationality, input.IsActive, input.RegisteredResidence, input.Remark, input.BirthdayMin, input.BirthdayMax, input.BunkId, input.DormitoryRoomId, input.ProfessionalCourseAppraisal, input.LiteracyCourseAppraisal, input.FullName, input.PointsBalanceMin, input.PointsBalanceMax, input.AttendingSchool, input.ProcessState, input.AppUserId, input.TermId, input.GradeId, input.ClassId, input.ContactWayId, input.SchoolUnitId, input.AgeId, input.SchoolGradeId, studentIds, input.Sorting, input.MaxResultCount, input.SkipCount);

            var result = ObjectMapper.Map<List<StudentWithNavigationProperties>, List<StudentWithNavigationPropertiesDto>>(lookupData);

            // A fresh Guid names the batch folder, the zip, the notice file and the cache keys, so
            // separate calls never share paths or markers.
            Guid guidValue = Guid.NewGuid();
            string batchName = guidValue.ToString(); // 生成唯一的文件名
            // Cleared after the tag ids have served the query, so the list can collect the job's
            // student ids without the tag ids mixed in.
            studentIds.Clear();
            // Default response for the inline path. When the batch goes to the background job, it
            // is replaced by a .txt notice.
            FileDto file = new FileDto(batchName + ".zip", "application/zip");

            // Host requests have no tenant id and use the literal folder name host. The same rule
            // is repeated in CreateCertificateAsync, so the two paths agree.
            string tenantId = CurrentTenant.Id.HasValue ? CurrentTenant.Id.Value.ToString() : "host";
            string directoryPath = $"{_appFolderOptions.ImagesFolder}/certificates/{tenantId}/{batchName}";
            string zipFilePath = $"{_appFolderOptions.ImagesFolder}/certificates/{tenantId}/{batchName}.zip";

            // Created up front so ZipFile.CreateFromDirectory always has a source folder. An empty
            // result therefore produces an empty zip instead of an exception.
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            // More than 20 students are handed to a background job. 20 or fewer are rendered
            // within this request. With exactly 20, the inline branch runs.
            if (result.Count > 20)
            {
                foreach (var item in result)
                {
                    studentIds.Add(item.Student.Id);

                    // Adds one marker per student and batch, with Created = false, kept for 24
                    // hours. The synchronous GetOrAdd leaves an existing entry untouched.
                    _certificateCreatedCache.GetOrAdd(
                       new CertificateCreatedCacheKey { StudentId = item.Student.Id, BatchName = batchName },
                       () =>
                       {
                           return new CertificateCreatedCacheItem()
                           {
                               StudentId = item.Student.Id,
                               Created = false,
                               BatchName = batchName,
                           };
                       },
                       () =>
                       {
                           return new DistributedCacheEntryOptions
                           {
                               AbsoluteExpiration = DateTimeOffset.Now.AddHours(24)
                           };
                       });
                }

                // The date is converted here because the job receives it directly; on the inline
                // path CreateCertificateAsync does the same conversion itself. ToLocalTime treats
                // an Unspecified kind as UTC and returns a Local value unchanged.
                if (input.IssueDate.HasValue)
                {
                    input.IssueDate = input.IssueDate.Value.ToLocalTime();
                }

                // The job receives the tenant, the collected ids, issue date, certificate type and
                // batch name. Rendering then happens outside this request.
                await _backgroundJobManager.EnqueueAsync(new CreateCertificatesJobArgs()
                {
                    TenantId = CurrentTenant.Id,
                    StudentIds = studentIds,
                    IssueDate = input.IssueDate,
                    CertificateType = input.CertificateType,
                    BatchName = batchName,
                });

                // 图片太多，超过 20 个生成时限制
                file = new FileDto(batchName + ".txt", "application/text");

                // The notice is written to disk next to the batch folder and also returned through
                // the temp file cache. The localized text receives the student count and
                // batchName, so the user can find the batch later.
                string txtFileName = $"{_appFolderOptions.ImagesFolder}/certificates/{tenantId}/{batchName}.txt";
                using (FileStream fs = System.IO.File.Create(txtFileName))
                {
                    byte[] txtbytes = new UTF8Encoding(true).GetBytes(L["CertificateTooManyToCreate", result.Count, batchName]);
                    fs.Write(txtbytes, 0, txtbytes.Length);
                    using (var ms = new MemoryStream(txtbytes))
                    {
                        // The copied bytes are stored under the FileDto's token, which is how the
                        // client downloads the notice.
                        file.FileContent = ms.ToArray();

                        await _tempFileCacheManager.SetFileAsync(file.FileToken, file.FileContent);
                    }
                }
            }
            else
            {
                foreach (var item in result)
                {
                    // Setting ZipFileName to batchName places each image inside the batch folder
                    // created above, under a date subfolder.
                    CreateCertificateInput certificateInput = new CreateCertificateInput()
                    {
                        StudentId = item.Student.Id,
                        CheckOutDate = input.CheckOutDate,
                        IssueDate = input.IssueDate,
                        CertificateType = input.CertificateType,
                        ZipFileName = batchName
                    };

                    // Certificates are rendered one at a time. An exception for any student stops
                    // the loop before the zip is built.
                    await CreateCertificateAsync(certificateInput);
                }

                // Pending changes are flushed both before and after zipping.
                await CurrentUnitOfWork.SaveChangesAsync();

                // Zips the whole batch folder, including its date subfolder. zipFilePath lies
                // beside the folder, not inside it, so the archive never contains itself.
                // CreateFromDirectory throws if the zip already exists, and batchName is new on
                // every call.
                System.IO.Compression.ZipFile.CreateFromDirectory(directoryPath, zipFilePath);

                await CurrentUnitOfWork.SaveChangesAsync();

                using (var fs = new FileStream(zipFilePath, FileMode.Open, FileAccess.Read))
                {
                    // The buffer is sized to the file. The loop then advances by whatever each
                    // Read returns, since one Read may return fewer bytes than requested, and a
                    // zero return ends it early. The int cast limits the zip to under 2 GB.
                    var bytes = new byte[fs.Length];

                    var bytesToRead = (int)fs.Length;
                    var readLength = 0;
                    while (bytesToRead > 0)
                    {
                        var bytesRead = fs.Read(bytes, readLength, bytesToRead);
                        if (bytesRead == 0)
                        {
                            break;
                        }
                        readLength += bytesRead;
                        bytesToRead -= bytesRead;
                    }

                    using (var ms = new MemoryStream(bytes))
                    {
                        file.FileContent = ms.ToArray();

                        // The zip bytes are cached under the file token for download. The zip and
                        // batch folder stay on disk.
                        await _tempFileCacheManager.SetFileAsync(file.FileToken, file.FileContent);
                    }
                }
            }
            return file;
        }

        /// <summary>
        /// 创建 导出结业证书
        /// </summary>
        /// <param name="input"></param>
        /// <returns>证书图片文件</returns>
        public virtual async Task<FileDto> CreateCertificateAsync(CreateCertificateInput input)
        {
            // Renders one certificate PNG and writes it under the batch folder named by
            // input.ZipFileName. The returned FileDto carries only the file name and content type;
            // this method never sets FileContent.
            string certificateDescription = string.Empty;
            string studentFullName = string.Empty;
            string termName = string.Empty;
            string certificateDescriptionPlaceHolder = string.Empty;
            string certificateBackgroundImage = "certificate-of-completion-bg.png";
            string stampImage = "default-stamp1.png";
            string serialNumber = string.Empty;
            // The serial number format and issuing authority are read on every call. A null format
            // leaves the serial line blank, and a null authority skips that drawing for
            // ProgressAward.
            string certificateSerialNumberPlaceHolder = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateSerialNumber");
            string certificateSerialNumber = string.Empty;
            string certificateIssuingAuthority = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateIssuingAuthority");
            string remark = string.Empty;
            // A leave-school record, when present, supplies the checkout time used in the
            // graduation text.
            var leaveSchool = await AsyncExecuter.FirstOrDefaultAsync((await _leaveSchoolRepository.GetQueryableAsync()).Where(x => x.StudentId == input.StudentId));
            // If the student is not found, the name, term, serial number and remark stay empty and
            // entryDate stays at the current time.
            var studentWithNavigationPropertiesEntity = await _studentRepository.GetWithNavigationPropertiesAsync(input.StudentId);
            DateTime entryDate = DateTime.Now;
            if (studentWithNavigationPropertiesEntity != null)
            {
                // The entry date prefers CheckInDate and falls back to the record's CreationTime.
                entryDate = studentWithNavigationPropertiesEntity.Student.CheckInDate ?? studentWithNavigationPropertiesEntity.Student.CreationTime;
                studentFullName = studentWithNavigationPropertiesEntity.Student.FullName;
                if (studentWithNavigationPropertiesEntity.Term != null)
                {
                    termName = studentWithNavigationPropertiesEntity.Term.DisplayName;
                }

                serialNumber = studentWithNavigationPropertiesEntity.Student.SerialNumber;
                remark = studentWithNavigationPropertiesEntity.Student.Remark;
            }

            var checkOutTime = DateTime.Now;

            // Checkout time priority: the leave-school record first, then input.CheckOutDate, then
            // Clock.Now.
            if (leaveSchool != null)
            {
                checkOutTime = leaveSchool.CheckoutTime;
            }
            else
            {
                checkOutTime = input.CheckOutDate ?? Clock.Now;
            }

            // The issue date is the input value converted to local time, or today's local date
            // when none is given. In a UTC+8 zone, an input of 16:00 UTC becomes 00:00 on the next
            // local day. The input object is updated in place.
            var issueDate = DateTime.Now.Date;
            if (input.IssueDate != null)
            {
                input.IssueDate = input.IssueDate.Value.ToLocalTime();
            }
            issueDate = input.IssueDate ?? issueDate;

            // Graduation and any unlisted type use the graduation template with six arguments:
            // name, entry year and month, checkout year and month, and term name. The years and
            // months are rendered by DateConvertToChineseHelper. ProgressAward and Other share the
            // award template with only the name, but read different background settings. A blank
            // template leaves the description empty.
            switch (input.CertificateType)
            {
                case CertificateType.Graduation:
                    certificateDescriptionPlaceHolder = await _settingProvider.GetOrNullAsync("School.LeaveSchool.Description.CertificateDescriptionPlaceHolder.Graduation");
                    certificateBackgroundImage = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateBackgroundImage.Graduation");

                    if (!string.IsNullOrEmpty(certificateDescriptionPlaceHolder))
                    {
                        certificateDescription = string.Format(certificateDescriptionPlaceHolder,
                            studentFullName,
                            DateConvertToChineseHelper.NumberToUpper(entryDate.Year), DateConvertToChineseHelper.MonthToUpper(entryDate.Month),
                            DateConvertToChineseHelper.NumberToUpper(checkOutTime.Year), DateConvertToChineseHelper.MonthToUpper(checkOutTime.Month),
                            termName);
                    }
                    break;
                case CertificateType.ProgressAward:
                    certificateDescriptionPlaceHolder = await _settingProvider.GetOrNullAsync("School.LeaveSchool.Description.CertificateDescriptionPlaceHolder.Award");
                    certificateBackgroundImage = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateBackgroundImage.Award");

                    if (!string.IsNullOrEmpty(certificateDescriptionPlaceHolder))
                    {
                        certificateDescription = string.Format(certificateDescriptionPlaceHolder, studentFullName);
                    }

                    break;
                case CertificateType.Other:
                    certificateDescriptionPlaceHolder = await _settingProvider.GetOrNullAsync("School.LeaveSchool.Description.CertificateDescriptionPlaceHolder.Award");
                    certificateBackgroundImage = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateBackgroundImage.Others");

                    if (!string.IsNullOrEmpty(certificateDescriptionPlaceHolder))
                    {
                        certificateDescription = string.Format(certificateDescriptionPlaceHolder, studentFullName);
                    }

                    break;
                default:
                    certificateDescriptionPlaceHolder = await _settingProvider.GetOrNullAsync("School.LeaveSchool.Description.CertificateDescriptionPlaceHolder.Graduation");
                    certificateBackgroundImage = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateBackgroundImage.Graduation");
                    if (!string.IsNullOrEmpty(certificateDescriptionPlaceHolder))
                    {
                        certificateDescription = string.Format(certificateDescriptionPlaceHolder,
                            studentFullName,
                            DateConvertToChineseHelper.NumberToUpper(entryDate.Year), DateConvertToChineseHelper.MonthToUpper(entryDate.Month),
                            DateConvertToChineseHelper.NumberToUpper(checkOutTime.Year), DateConvertToChineseHelper.MonthToUpper(checkOutTime.Month),
                            termName);
                    }
                    break;
            }

            // The stamp name always comes from settings, replacing the default at the top. Every
            // switch branch does the same for the background name, so an unset setting yields a
            // null name, and Path.Combine below then throws ArgumentNullException.
            stampImage = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateStampImage");
            // The serial line is formatted only when both the format and the student's serial
            // number exist. Otherwise an empty string is drawn.
            if (!string.IsNullOrEmpty(certificateSerialNumberPlaceHolder) && !string.IsNullOrEmpty(serialNumber))
            {
                certificateSerialNumber = string.Format(certificateSerialNumberPlaceHolder, serialNumber);
            }

            #region 字体设置

            // Both image names are resolved against ImagesFolder.
            var certificateBackgroundImagePath = Path.Combine(_appFolderOptions.ImagesFolder, certificateBackgroundImage);
            var stampImagePath = Path.Combine(_appFolderOptions.ImagesFolder, stampImage);

            // The background is loaded fresh for each certificate and disposed afterwards. Drawing
            // happens on a clone.
            using (var img = Image.Load(certificateBackgroundImagePath))
            {
                // Initial fonts come from installed system fonts. otherFont stays system Microsoft
                // YaHei 11 and is used only for the serial line. fontFilePath follows the
                // certificate type, while otherFontFilePath is always msyh.ttc.
                Font titleFont = SystemFonts.CreateFont("Microsoft YaHei", 11);
                string fontFilePath = Path.Combine(_appFolderOptions.FontsFolder, "msyh.ttc");
                Font otherFont = SystemFonts.CreateFont("Microsoft YaHei", 11);
                string otherFontFilePath = Path.Combine(_appFolderOptions.FontsFolder, "msyh.ttc");
                switch (input.CertificateType)
                {
                    case CertificateType.Graduation:
                        titleFont = SystemFonts.CreateFont("Microsoft YaHei", 11);
                        fontFilePath = Path.Combine(_appFolderOptions.FontsFolder, "msyh.ttc");
                        break;
                    case CertificateType.ProgressAward:
                        titleFont = SystemFonts.CreateFont("NSimSun", 12);
                        fontFilePath = Path.Combine(_appFolderOptions.FontsFolder, "simsun.ttc");
                        break;
                    case CertificateType.Other:
                        titleFont = SystemFonts.CreateFont("NSimSun", 12);
                        fontFilePath = Path.Combine(_appFolderOptions.FontsFolder, "simsun.ttc");
                        break;
                    default:
                        titleFont = SystemFonts.CreateFont("Microsoft YaHei", 11);
                        fontFilePath = Path.Combine(_appFolderOptions.FontsFolder, "msyh.ttc");
                        break;
                }

                // 生成自定义字体
                var fontCollection = new FontCollection();
                // Both font files are loaded from FontsFolder into a private collection, so the
                // family lookups below search these files rather than the system fonts.
                fontCollection.AddCollection(fontFilePath);
                fontCollection.AddCollection(otherFontFilePath);

                #region 设置字体风格

                // If the collection holds Microsoft YaHei, titleFont becomes YaHei 11 regular for
                // every type, replacing the NSimSun 12 chosen above for Other. ProgressAward then
                // switches to NSimSun 14 bold when that family is found.
                if (fontCollection.TryGet("Microsoft YaHei", out var fontFamily))
                {
                    titleFont = fontFamily.CreateFont(11, FontStyle.Regular);
                }

                switch (input.CertificateType)
                {
                    case CertificateType.Graduation:
                        break;
                    case CertificateType.ProgressAward:
                        if (fontCollection.TryGet("NSimSun", out var nSimSunFontFamily))
                        {
                            titleFont = nSimSunFontFamily.CreateFont(14, FontStyle.Bold);
                        }

                        break;
                    case CertificateType.Other:
                        break;
                    default:
                        break;
                }
                #endregion

                #region 设置水印

                // Description styling: Graduation and unlisted types use RGB(2,78,96) with padding
                // 500. ProgressAward and Other use black with padding 470. Word wrap is on for all
                // types.
                var fontColor = Color.FromRgb(2, 78, 96);
                float padding = 500f;
                bool wordWrap = true;
                switch (input.CertificateType)
                {
                    case CertificateType.Graduation:
                        break;
                    case CertificateType.ProgressAward:
                        fontColor = Color.Black;
                        padding = 470;
                        wordWrap = true;
                        break;
                    case CertificateType.Other:
                        fontColor = Color.Black;
                        padding = 470;
                        break;
                    default:
                        break;
                }

                #endregion

                // The description is drawn onto the clone with the chosen font, colour, padding
                // and wrap flag. Every later step mutates img2 in place.
                using (Image img2 = img.Clone(ctx => ctx.ApplyScalingWaterMark(titleFont, certificateDescription, fontColor, padding, wordWrap)))
                {
                    // Adds per-type extras. Graduation draws the numeric yyyy-MM-dd issue date.
                    // ProgressAward draws the issuing authority when it is set, then the date
                    // built from the XyearXmonthXday resource in Chinese numerals, then the serial
                    // line with otherFont. Other adds nothing.
                    switch (input.CertificateType)
                    {
                        case CertificateType.Graduation:
                            img2.Mutate(ctx => ctx.ApplyScalingWaterMark(titleFont, issueDate.ToString("yyyy-MM-dd"), Color.Black, 750, false));
                            break;
                        case CertificateType.ProgressAward:
                            if (!string.IsNullOrEmpty(certificateIssuingAuthority))
                            {
                                img2.Mutate(ctx => ctx.ApplyIssuingAuthority(titleFont, certificateIssuingAuthority, Color.Black, 2700));
                            }

                            string issueDateString = L["XyearXmonthXday",
                                DateConvertToChineseHelper.NumberToUpper(issueDate.Year), DateConvertToChineseHelper.MonthToUpper(issueDate.Month), DateConvertToChineseHelper.DayToUpper(issueDate.Day)];
                            img2.Mutate(ctx => ctx.ApplyIssueDate(titleFont, issueDateString, Color.Black, 2700));

                            img2.Mutate(ctx => ctx.ApplyScalingWaterMark(otherFont, certificateSerialNumber, Color.Black, 750, false));
                            break;
                        case CertificateType.Other:
                            break;
                        default:
                            break;
                    }

                    // The stamp is overlaid on every certificate type and loaded and disposed per
                    // certificate.
                    using (Image stampImg = Image.Load(stampImagePath))
                    {
                        img2.Mutate(ctx => ctx.ApplyScalingWaterMarkImage(stampImg, 1000));
                    }

                    using (var stream = new MemoryStream())
                    {
                        // 保存图像
                        await img2.SaveAsync(stream, new PngEncoder());
                        // The PNG bytes are kept in memory until the target path has been
                        // validated and created.
                        var bytes = stream.ToArray();

                        // Characters not allowed in Windows file names are replaced: slashes
                        // become 、 and * > < ? : " | become spaces. A name A/B with remark x:y
                        // gives A、B-x y-<timestamp>.png.
                        if (!string.IsNullOrWhiteSpace(studentFullName))
                        {
                            studentFullName = studentFullName.Replace('/', '、').Replace('\\', '、').Replace('*', ' ').Replace('>', ' ').Replace('<', ' ').Replace('?', ' ').Replace(':', ' ').Replace('"', ' ').Replace('|', ' ');
                        }
                        if (!string.IsNullOrWhiteSpace(remark))
                        {
                            remark = remark.Replace('/', '、').Replace('\\', '、').Replace('*', ' ').Replace('>', ' ').Replace('<', ' ').Replace('?', ' ').Replace(':', ' ').Replace('"', ' ').Replace('|', ' ');
                        }
                        // The millisecond timestamp keeps names apart for the same student and
                        // remark. If two calls land in the same millisecond, the delete below
                        // makes the later file replace the earlier one.
                        string fileName = $"{studentFullName}-{remark}-{DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-fff")}.png"; // 生成唯一的文件名
                        FileDto file = new FileDto(fileName, "image/png");

                        var tenantId = CurrentTenant.Id.HasValue ? CurrentTenant.Id.Value.ToString() : "host";
                        var tenantCertificatesFolder = $"{_appFolderOptions.ImagesFolder}/certificates/{tenantId}";
                        // The target folder is batch folder plus today's date. ZipFileName comes
                        // from the caller, so the path is checked before anything is created.
                        var folderPath = $"{_appFolderOptions.ImagesFolder}/certificates/{tenantId}/{input.ZipFileName}/{DateTime.Now.Date:yyyy-MM-dd}";

                        // A ZipFileName such as ../x resolves to certificates/x, outside the
                        // tenant folder. The check then fails, and the call throws before creating
                        // any folder or file.
                        if (!IsInsideFolder(tenantCertificatesFolder, folderPath))
                        {
                            throw new UserFriendlyException("Invalid zip file name.");
                        }

                        if (!Directory.Exists(folderPath))
                        {
                            Directory.CreateDirectory(folderPath);
                        }

                        var filePath = $"{_appFolderOptions.ImagesFolder}/certificates/{tenantId}/{input.ZipFileName}/{DateTime.Now.Date:yyyy-MM-dd}/{fileName}";

                        // Any existing file at the same path is removed, so the new image replaces
                        // it.
                        if (System.IO.File.Exists(filePath))
                        {
                            System.IO.File.Delete(filePath);
                        }

                        using (FileStream fs = System.IO.File.Create(filePath))
                        {
                            await fs.WriteAsync(bytes, 0, bytes.Length);
                        }

                        return file;
                    }
                }
            }

            #endregion 
        }

        /// <summary>
        /// Both paths are normalized with GetFullPath, and the base gets exactly one trailing
        /// separator. This stops certificates/T from matching a sibling such as certificates/T2.
        /// The comparison is ordinal and case-sensitive, so a differently cased spelling is
        /// rejected rather than accepted.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            var fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.Ordinal);
        }
    }
}
