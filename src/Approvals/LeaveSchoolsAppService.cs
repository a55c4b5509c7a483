/*
 * Manages leave-school records for students in the current tenant. It offers paged queries,
 * student and user lookups, create, edit and delete, and it renders certificate images. Create and
 * update save the record, sync its approver and approval-record rows, and then publish a created
 * or updated event with the record's values and the caller's side-effect flags. Both certificate
 * methods follow the same pipeline: read templates and image names from settings, fill them from
 * the student, term and first leave record, draw text and a stamp onto a background with
 * ImageSharp, and encode a PNG. GetCertificateAsync puts the bytes in the temp file cache, while
 * CreateCertificateAsync writes them to a per-tenant folder on disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Zaltavan.School.Approvals;
using Zaltavan.School.Permissions;
using Zaltavan.School.RewardPoints;
using Zaltavan.School.Shared;
using Zaltavan.School.Students;
using Zaltavan.School.Users;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;
using Volo.Abp.Settings;
using Volo.Abp;
using Microsoft.Extensions.Localization;
using SixLabors.Fonts;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.Processing;
using Zaltavan.School.Storage;
using Volo.Abp.EventBus.Distributed;
using Microsoft.Extensions.Options;
using Volo.Abp.Uow;

namespace Zaltavan.School.Approvals
{
    /// <summary>
    /// IsEnabled = false stops ABP from exposing this service as an auto API controller. Every
    /// method needs the LeaveSchools default permission, and delete, create and edit also need
    /// their own permission.
    /// </summary>
    [RemoteService(IsEnabled = false)]
    [Authorize(SchoolPermissions.LeaveSchools.Default)]
    public class LeaveSchoolsAppService : SchoolAppService, ILeaveSchoolsAppService
    {
        private readonly ILeaveSchoolRepository _leaveSchoolRepository;
        private readonly IStudentRepository _studentRepository;
        /// <summary>
        /// Repository over ABP identity users. Only the user lookup reads it.
        /// </summary>
        private readonly IRepository<IdentityUser, Guid> _appUserRepository;
        private readonly IDistributedEventBus _distributedEventBus;
        private readonly IApproverRepository _approverRepository;
        private readonly IApprovalRecordRepository _approvalRecordRepository;
        private readonly StudentManager _studentManager;

        /// <summary>
        /// Stores rendered certificate bytes under a file token, so GetCertificateAsync can return
        /// just a FileDto that the caller later redeems.
        /// </summary>
        private readonly ITempFileCacheManager _tempFileCacheManager;
        /// <summary>
        /// Source of the description sections, certificate templates, image file names,
        /// serial-number template and issuing-authority text used below.
        /// </summary>
        private readonly ISettingProvider _settingProvider;
        private readonly IRewardPointsManager _rewardPointsManager;

        /// <summary>
        /// Provides the per-tenant serial number and the one-record-per-student check used by
        /// create and update.
        /// </summary>
        private readonly ILeaveSchoolManager _leaveSchoolManager;

        /// <summary>
        /// Unwrapped once in the constructor, so the images and fonts folders stay fixed for this
        /// instance.
        /// </summary>
        private readonly AppFolderOptions _appFolderOptions;

        public LeaveSchoolsAppService(ILeaveSchoolRepository leaveSchoolRepository
            , IStudentRepository studentRepository
            , IRepository<IdentityUser, Guid> appUserRepository
            , IDistributedEventBus distributedEventBus
            , IApproverRepository approverRepository
            , IApprovalRecordRepository approvalRecordRepository
            , StudentManager studentManager
            , ITempFileCacheManager tempFileCacheManager
            , ISettingProvider settingProvider
            , IRewardPointsManager rewardPointsManager
            , ILeaveSchoolManager leaveSchoolManager
            , IOptions<AppFolderOptions> appFolderOptions)
        {
            _leaveSchoolRepository = leaveSchoolRepository;
            _studentRepository = studentRepository;
            _appUserRepository = appUserRepository;
            _distributedEventBus = distributedEventBus;
            _approverRepository = approverRepository;
            _approvalRecordRepository = approvalRecordRepository;

            _studentManager = studentManager;
            _tempFileCacheManager = tempFileCacheManager;
            _settingProvider = settingProvider;
            _rewardPointsManager = rewardPointsManager;
            _leaveSchoolManager = leaveSchoolManager;

            _appFolderOptions = appFolderOptions.Value;
        }

        /// <summary>
        /// Count and page get the same filter arguments, so TotalCount is the size of the whole
        /// filtered set. Only the list query receives sorting and paging.
        /// </summary>
        public virtual async Task<PagedResultDto<LeaveSchoolWithNavigationPropertiesDto>> GetListAsync(GetLeaveSchoolsInput input)
        {
            var totalCount = await _leaveSchoolRepository.GetCountAsync(input.FilterText, input.Number, input.LeaveSchoolType, input.CheckoutTimeMin, input.CheckoutTimeMax, input.ApprovalState, input.Reason, input.Remark, input.CheckCode, input.StudentId);
            var items = await _leaveSchoolRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Number, input.LeaveSchoolType, input.CheckoutTimeMin, input.CheckoutTimeMax, input.ApprovalState, input.Reason, input.Remark, input.CheckCode, input.StudentId, input.Sorting, input.MaxResultCount, input.SkipCount);

            return new PagedResultDto<LeaveSchoolWithNavigationPropertiesDto>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<LeaveSchoolWithNavigationProperties>, List<LeaveSchoolWithNavigationPropertiesDto>>(items)
            };
        }

        public virtual async Task<LeaveSchoolWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            // Loads the record with its navigation data, then adds two generated description lines
            // that are not stored anywhere.
            var queryResult = await _leaveSchoolRepository.GetWithNavigationPropertiesAsync(id);
            var result = ObjectMapper.Map<LeaveSchoolWithNavigationProperties, LeaveSchoolWithNavigationPropertiesDto>(queryResult);

            // The stay starts at the student's check-in date, or at its creation time if there is
            // none. Clock.Now is the start only when no student object comes back.
            var student = await _studentRepository.GetAsync(result.LeaveSchool.StudentId);

            DateTime beginTime = Clock.Now;
            if (student != null)
            {
                beginTime = student.CheckInDate ?? student.CreationTime;
            }

            // Example: a checkout 1000 days and 12 hours after the start gives TotalDays 1000.5
            // and TotalHours 24012. Convert.ToInt32 rounds half to even, so the days shown are
            // 1000.
            var timeSpan = result.LeaveSchool.CheckoutTime - beginTime;

            // Each setting holds candidate lines separated by CRLF, and one line is picked at
            // random from each, so repeated views of the same record can read differently.
            string descriptionSection1 = await _settingProvider.GetOrNullAsync("School.LeaveSchool.Description.Section1");
            string descriptionSection2 = await _settingProvider.GetOrNullAsync("School.LeaveSchool.Description.Section2");
            // A setting with no CRLF splits into one element, so GetRandom(1) returns index 0 and
            // that whole text is used.
            string[] sectionList1 = descriptionSection1.Split("\r\n");
            int randomIndex = RandomHelper.GetRandom(sectionList1.Length);
            string section1Line = sectionList1[randomIndex];
            // The localized template gets the start and checkout dates in the current culture's
            // long date format ("D"), whole days, whole hours and the chosen line, in that order.
            result.Description1 = L["LeaveSchoolDescription1PlaceHolder", beginTime.ToString("D"), result.LeaveSchool.CheckoutTime.ToString("D"), Convert.ToInt32(timeSpan.TotalDays), Convert.ToInt32(timeSpan.TotalHours), section1Line];

            // The second section line goes to the result as is, without a template.
            string[] sectionList2 = descriptionSection2.Split("\r\n");
            randomIndex = RandomHelper.GetRandom(sectionList2.Length);
            string section2Line = sectionList2[randomIndex];
            result.Description2 = section2Line;

            return result;
        }

        public virtual async Task<LeaveSchoolDto> GetAsync(Guid id)
        {
            var leaveSchool = await _leaveSchoolRepository.GetAsync(id);
            return ObjectMapper.Map<LeaveSchool, LeaveSchoolDto>(leaveSchool);
        }

        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetStudentLookupAsync(LookupRequestDto input)
        {
            // WhereIf adds the name filter only when it is not blank, so a blank filter pages
            // through all students.
            var query = (await _studentRepository.GetQueryableAsync())
                .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                    x => x.FullName != null && x.FullName.Contains(input.Filter));

            // The page is read asynchronously. The count below runs synchronously on the filtered
            // but unpaged query, so TotalCount covers all matches and not just this page.
            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Student>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Student>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input)
        {
            // A user matches if the username, name or surname contains the filter, or if surname
            // followed directly by name does. For example, Surname "Ab" and Name "Cd" match the
            // filter "bC" only through the joined "AbCd".
            var query = (await _appUserRepository.GetQueryableAsync())
                .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                    x => (x.UserName != null && x.UserName.Contains(input.Filter))
                    || (x.Name != null && x.Name.Contains(input.Filter))
                    || (x.Surname != null && x.Surname.Contains(input.Filter))
                    || (x.Surname != null && x.Name != null && (x.Surname + x.Name).Contains(input.Filter)));

            // Same pattern as the student lookup: paged list, then a synchronous count of every
            // match.
            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<IdentityUser>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<IdentityUser>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        [Authorize(SchoolPermissions.LeaveSchools.Delete)]
        public virtual async Task DeleteAsync(Guid id)
        {
            // Removes the record, then every approver row and approval-record row whose approval
            // id equals this record's id, because both kinds of row point to the record through
            // that id.
            await _leaveSchoolRepository.DeleteAsync(id);

            var approvers= await _approverRepository.GetListAsync(approvalId:id);
            await _approverRepository.DeleteManyAsync(approvers);
            var approvalRecords = await _approvalRecordRepository.GetListAsync(approvalId:id);
            await _approvalRecordRepository.DeleteManyAsync(approvalRecords);
        }

        [Authorize(SchoolPermissions.LeaveSchools.Create)]
        public virtual async Task<LeaveSchoolDto> CreateAsync(LeaveSchoolCreateDto input)
        {
            // An unset student id is rejected before mapping, so no record without a student is
            // written.
            if (input.StudentId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["Student"]]);
            }

            var leaveSchool = ObjectMapper.Map<LeaveSchoolCreateDto, LeaveSchool>(input);

            // Tenant and serial number come from the current tenant and the manager, never from
            // the input. The manager numbers records per tenant.
            leaveSchool.TenantId = CurrentTenant.Id;
            leaveSchool.Number = await _leaveSchoolManager.GetNewSerialNumberAsync(CurrentTenant.Id);
            // ABP's RandomHelper.GetRandom(min, max) excludes max, so the check code is 100000 to
            // 999998, always six digits.
            leaveSchool.CheckCode = RandomHelper.GetRandom(100000, 999999).ToString();

            // Runs before the insert. A student who already has a record in this tenant gets a
            // localized error, and nothing is saved.
            var isExisting = await _leaveSchoolManager.IsExistingLeaveSchoolAsync(leaveSchool.TenantId, leaveSchool.StudentId);
            if (isExisting)
            {
                throw new UserFriendlyException(L["CurrentStudentAlreadyHasALeaveSchool"]);
            }

            // autoSave writes the row immediately, and the returned entity supplies the Id that
            // the approver and approval-record rows reference.
            leaveSchool = await _leaveSchoolRepository.InsertAsync(leaveSchool, autoSave: true);

            //增加审批记录和审批人记录
            if (input.ApproverUserIds.Count > 0)
            {
                // Each listed user becomes an Approver that is already in Agreed status, with
                // localized "Agreed" text and a timestamped note. This path has no pending
                // approval step.
                List<Approver> approvers = new List<Approver>();
                List<ApprovalRecord> approvalRecords = new List<ApprovalRecord>();
                foreach (var approverUserId in input.ApproverUserIds)
                {
                    // The record id goes in as the approval id and the user id goes in last.
                    // UpdateAsync later reads that user id back as ApproverId when comparing
                    // lists.
                    var approver = new Approver(GuidGenerator.Create()
                           , ApprovalType.LeaveSchool
                            , ApprovalStatus.Agreed
                            , L["Agreed"]
                            , L["AgreedAtDateTime", Clock.Now]
                            , leaveSchool.Id
                            , approverUserId);
                    approver.TenantId = CurrentTenant.Id;
                    approvers.Add(approver);

                    // Links the record to the leave record through leaveSchool.Id and to its
                    // approver through the Approver row's own Id, not the user id.
                    var approvalRecord = new ApprovalRecord(GuidGenerator.Create()
                        , L["AgreedAtDateTime", Clock.Now]
                        , L["Agreed"]
                        , leaveSchool.Id);
                    approvalRecord.TenantId = CurrentTenant.Id;
                    approvalRecord.ApproverId = approver.Id;
                    approvalRecords.Add(approvalRecord);
                }

                // Both batches are saved at once, approvers first, so every approval record's
                // ApproverId points to a row that is already written.
                await _approverRepository.InsertManyAsync(approvers, true);
                await _approvalRecordRepository.InsertManyAsync(approvalRecords, true);
            }

            // Looked up only to get AppUserId for the event. The null-conditional leaves UserId
            // null if no student object is returned.
            var student = await _studentRepository.GetAsync(input.StudentId);
            // The two true flags ask ABP to publish when the current unit of work completes and to
            // go through the outbox where one is configured. Handlers receive the saved values
            // plus the input's deactivate, subscription and SMS flags.
            await _distributedEventBus.PublishAsync(new LeaveSchoolCreatedEto
            {
                TenantId = leaveSchool.TenantId
                , StudentId = leaveSchool.StudentId
                , UserId = student?.AppUserId
                , Number = leaveSchool.Number
                , LeaveSchoolType = leaveSchool.LeaveSchoolType
                , LeaveTypeLocalizedName = L["Enum:LeaveSchoolType." + leaveSchool.LeaveSchoolType.ToString()]
                , Reason = leaveSchool.Reason
                , CheckoutTime = leaveSchool.CheckoutTime
                , IsSetLoginUserInactive = input.IsSetLoginUserInactive
                , IsSetStudentInactive = input.IsSetStudentInactive
                , IsCloseSubscription = input.IsCloseUserSubscription
                , IsSendSmsToApplicantParents = input.IsSendSmsToApplicantParents
                , IsSendSmsToApplicant = input.IsSendSmsToApplicant
                , CreatorUserId = leaveSchool.CreatorId
                , CreationTime = leaveSchool.CreationTime
            }, true, true);

            return ObjectMapper.Map<LeaveSchool, LeaveSchoolDto>(leaveSchool);
        }

        [Authorize(SchoolPermissions.LeaveSchools.Edit)]
        public virtual async Task<LeaveSchoolDto> UpdateAsync(Guid id, LeaveSchoolUpdateDto input)
        {
            if (input.StudentId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["Student"]]);
            }

            // ABP's repository GetAsync throws when the id is not found, so a missing record ends
            // the call before any change.
            var leaveSchool = await _leaveSchoolRepository.GetAsync(id);

            // A record moved to another student is checked as on create: one record per student.
            if (leaveSchool.StudentId != input.StudentId && await _leaveSchoolManager.IsExistingLeaveSchoolAsync(leaveSchool.TenantId, input.StudentId))
            {
                throw new UserFriendlyException(L["CurrentStudentAlreadyHasALeaveSchool"]);
            }

            // Copies the input onto the loaded entity, so its Id and any fields the DTO does not
            // carry stay as stored.
            ObjectMapper.Map(input, leaveSchool);

            leaveSchool = await _leaveSchoolRepository.UpdateAsync(leaveSchool);


            //增加审批记录和审批人记录
            if (input.ApproverUserIds.Count > 0)
            {
                // This block runs only when the input lists at least one approver. An empty list
                // leaves the existing approver rows untouched.
                var approverQuery = from a in await _approverRepository.GetQueryableAsync()
                                    where a.ApprovalId == leaveSchool.Id
                                    select a;

                var approverList =await AsyncExecuter.ToListAsync(approverQuery);

                // An Approver's ApproverId holds the user id given at creation, so this list can
                // be compared directly with input.ApproverUserIds.
                List<Guid> existingApproverUserIds = new List<Guid>();
                foreach (var approver in approverList)
                {
                    existingApproverUserIds.Add(approver.ApproverId);
                }

                //增加的审批人记录
                List<Approver> approvers = new List<Approver>();
                // Diff example: stored users {u1, u2} and input {u2, u3}. u3 gets a new approver
                // and approval record, u1's approver row is deleted, and u2 is left as is.
                List<Approver> deletingApprovers = new List<Approver>();
                List<ApprovalRecord> approvalRecords = new List<ApprovalRecord>();

                foreach (var approverUserId in input.ApproverUserIds)
                {
                    if (!existingApproverUserIds.Contains(approverUserId))
                    {
                        var approver = new Approver(GuidGenerator.Create()
                           , ApprovalType.LeaveSchool
                            , ApprovalStatus.Agreed
                            , L["Agreed"]
                            , L["AgreedAtDateTime", Clock.Now]
                            , leaveSchool.Id
                            , approverUserId);
                        approver.TenantId = CurrentTenant.Id;
                        approvers.Add(approver);

                        var approvalRecord = new ApprovalRecord(GuidGenerator.Create()
                            , L["AgreedAtDateTime", Clock.Now]
                            , L["Agreed"]
                            , leaveSchool.Id);
                        approvalRecord.TenantId = CurrentTenant.Id;
                        approvalRecord.ApproverId = approver.Id;

                        approvalRecords.Add(approvalRecord);
                    }
                }

                // Inserts are skipped when every listed user already has an approver row.
                if (approvers.Count > 0)
                {
                    await _approverRepository.InsertManyAsync(approvers, true);
                    await _approvalRecordRepository.InsertManyAsync(approvalRecords, true);
                }

                // For each stored user no longer listed, one approver row for this record and user
                // is loaded. FirstOrDefault returns one row, and the null check skips the user if
                // none is found.
                foreach (var existingApproverUserId in existingApproverUserIds)
                {
                    if (!input.ApproverUserIds.Contains(existingApproverUserId))
                    {
                        var removedApproverQuery = from a in await _approverRepository.GetQueryableAsync()
                                                   where a.ApprovalId == leaveSchool.Id && a.ApproverId == existingApproverUserId
                                                   select a;

                        var approver = await AsyncExecuter.FirstOrDefaultAsync(removedApproverQuery);
                        if (approver != null)
                        {
                            deletingApprovers.Add(approver);
                        }
                    }
                }

                // Approver rows of removed users are deleted in one batch that saves immediately.
                if (deletingApprovers.Count > 0)
                {
                    await _approverRepository.DeleteManyAsync(deletingApprovers, true);
                }
            }

            // The event is built from the entity after mapping, so StudentId, type, reason and
            // checkout time carry the updated values.
            var student =  await _studentRepository.GetAsync(input.StudentId);
            await _distributedEventBus.PublishAsync(new LeaveSchoolUpdatedEto
            {
                TenantId = leaveSchool.TenantId
                , StudentId = leaveSchool.StudentId
                , UserId= student?.AppUserId
                , Number = leaveSchool.Number
                , LeaveSchoolType = leaveSchool.LeaveSchoolType
                , LeaveTypeLocalizedName = L["Enum:LeaveSchoolType." + leaveSchool.LeaveSchoolType.ToString()]
                , Reason = leaveSchool.Reason
                , CheckoutTime = leaveSchool.CheckoutTime
                , IsSetLoginUserInactive = input.IsSetLoginUserInactive
                , IsSetStudentInactive = input.IsSetStudentInactive
                , IsCloseSubscription = input.IsCloseUserSubscription
                , IsSendSmsToApplicantParents = input.IsSendSmsToApplicantParents
                , IsSendSmsToApplicant = input.IsSendSmsToApplicant
                , CreatorUserId = leaveSchool.CreatorId
                , CreationTime = leaveSchool.CreationTime
            }, true, true);

            return ObjectMapper.Map<LeaveSchool, LeaveSchoolDto>(leaveSchool);
        }

        /// <summary>
        /// Renders a certificate PNG for input.StudentId and caches it. The certificate type
        /// chooses the template, background, font, color and extra text.
        /// </summary>
        public virtual async Task<FileDto> GetCertificateAsync(GetCertificateInput input)
        {
            // Both image-name defaults are always overwritten, because every switch branch and the
            // stamp lookup below assign setting values to them.
            string certificateDescription = string.Empty;
            string studentFullName = string.Empty;
            string termName = string.Empty;
            string certificateDescriptionPlaceHolder = string.Empty;
            string certificateBackgroundImage = "certificate-of-completion-bg.png";
            string certificateStampImage = "sample-academy-stamp1.png";
            string serialNumber = string.Empty;

            // Read for every type. The serial number and issuing authority are drawn only for
            // Award certificates.
            var certificateSerialNumberPlaceHolder = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateSerialNumber");
            var certificateSerialNumber = string.Empty;
            var certificateIssuingAuthority = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateIssuingAuthority");

            // The first leave record for the student, if any. Its checkout time takes precedence
            // over input.CheckOutDate.
            var queryable = from x in await _leaveSchoolRepository.GetQueryableAsync()
                            where (x.StudentId == input.StudentId)
                            select x;
            var leaveSchool = await AsyncExecuter.FirstOrDefaultAsync(queryable);

            // When this returns null, name, term and serial stay empty and the start time stays at
            // the current time.
            var studentWithNavigationPropertiesQueryResult = await _studentRepository.GetWithNavigationPropertiesAsync(input.StudentId);

            DateTime beginTime = DateTime.Now;

            if (studentWithNavigationPropertiesQueryResult != null)
            {
                beginTime = studentWithNavigationPropertiesQueryResult.Student.CheckInDate ?? studentWithNavigationPropertiesQueryResult.Student.CreationTime;
                studentFullName = studentWithNavigationPropertiesQueryResult.Student.FullName;
                if (studentWithNavigationPropertiesQueryResult.Term != null)
                {
                    termName = studentWithNavigationPropertiesQueryResult.Term.DisplayName;
                }

                serialNumber = studentWithNavigationPropertiesQueryResult.Student.SerialNumber;
            }

            // Checkout time comes from the leave record, otherwise from input.CheckOutDate,
            // otherwise from Clock.Now.
            DateTime checkOutTime = DateTime.Now;
            if (leaveSchool != null)
            {
                checkOutTime = leaveSchool.CheckoutTime;
            }
            else
            {
                checkOutTime = input.CheckOutDate ?? Clock.Now;
            }

            // Without an input date, the issue date is today's local date at midnight. A supplied
            // date is converted in place on the input object, and ToLocalTime treats a value of
            // Unspecified kind as UTC.
            DateTime issueDate = DateTime.Now.Date;
            if (input.IssueDate != null)
            {
                input.IssueDate = input.IssueDate.Value.ToLocalTime();
            }
            issueDate = input.IssueDate ?? issueDate;

            // Graduation and any unlisted type use the Graduation template and background. Others
            // reads the Award text template but its own background setting.
            switch (input.CertificateType)
            {
                case CertificateType.Graduation:
                    certificateDescriptionPlaceHolder = await _settingProvider.GetOrNullAsync("School.LeaveSchool.Description.CertificateDescriptionPlaceHolder.Graduation");
                    certificateBackgroundImage = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateBackgroundImage.Graduation");
                    if (!string.IsNullOrEmpty(certificateDescriptionPlaceHolder))
                    {
                        // Placeholders: {0} name, {1} and {2} start year and month, {3} and {4}
                        // checkout year and month, all passed through DateConvertToChineseHelper,
                        // and {5} term. An empty or null template leaves the description empty.
                        certificateDescription = string.Format(certificateDescriptionPlaceHolder
                            , studentFullName
                            , DateConvertToChineseHelper.NumberToUpper(beginTime.Year)
                            , DateConvertToChineseHelper.MonthToUpper(beginTime.Month)
                            , DateConvertToChineseHelper.NumberToUpper(checkOutTime.Year)
                            , DateConvertToChineseHelper.MonthToUpper(checkOutTime.Month)
                            , termName);
                    }

                    break;
                case CertificateType.Award:
                    certificateDescriptionPlaceHolder = await _settingProvider.GetOrNullAsync("School.LeaveSchool.Description.CertificateDescriptionPlaceHolder.Award");
                    certificateBackgroundImage = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateBackgroundImage.Award");
                    if (!string.IsNullOrEmpty(certificateDescriptionPlaceHolder))
                    {
                        // The Award template receives only the student name as {0}.
                        certificateDescription = string.Format(certificateDescriptionPlaceHolder
                            , studentFullName
                            );
                    }
                    break;
                case CertificateType.Others:
                    certificateDescriptionPlaceHolder = await _settingProvider.GetOrNullAsync("School.LeaveSchool.Description.CertificateDescriptionPlaceHolder.Award");
                    certificateBackgroundImage = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateBackgroundImage.Others");
                    if (!string.IsNullOrEmpty(certificateDescriptionPlaceHolder))
                    {
                        // Same single-argument fill as Award, from the same template setting.
                        certificateDescription = string.Format(certificateDescriptionPlaceHolder
                            , studentFullName
                            );
                    }
                    break;
                default:
                    certificateDescriptionPlaceHolder = await _settingProvider.GetOrNullAsync("School.LeaveSchool.Description.CertificateDescriptionPlaceHolder.Graduation");
                    certificateBackgroundImage = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateBackgroundImage.Graduation");
                    if (!string.IsNullOrEmpty(certificateDescriptionPlaceHolder))
                    {
                        certificateDescription = string.Format(certificateDescriptionPlaceHolder
                            , studentFullName
                            , DateConvertToChineseHelper.NumberToUpper(beginTime.Year)
                            , DateConvertToChineseHelper.MonthToUpper(beginTime.Month)
                            , DateConvertToChineseHelper.NumberToUpper(checkOutTime.Year)
                            , DateConvertToChineseHelper.MonthToUpper(checkOutTime.Month)
                            , termName);
                    }

                    break;
            }
            // The stamp image name is read once for all types, after the switch.
            certificateStampImage = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateStampImage");

            // The serial text is produced only when both the template and the student's serial
            // number exist. Otherwise the Award branch draws an empty string.
            if (!string.IsNullOrEmpty(certificateSerialNumberPlaceHolder) && !string.IsNullOrEmpty(serialNumber))
            {
                certificateSerialNumber = string.Format(certificateSerialNumberPlaceHolder
                , serialNumber);
            }

            // Both file names from settings are resolved under ImagesFolder.
            var backgroundFilePath = Path.Combine(_appFolderOptions.ImagesFolder, certificateBackgroundImage);
            var stampFilePath = Path.Combine(_appFolderOptions.ImagesFolder, certificateStampImage);

            // The decoded background is disposed when this block ends, after the clone below has
            // been drawn and saved.
            using (Image img = Image.Load(backgroundFilePath))
            {
                //字体、字号
                var font = SystemFonts.CreateFont("Microsoft YaHei", 11);
                // These defaults apply to unlisted types. SystemFonts.CreateFont throws when the
                // host has no installed family with that name.
                var fontFilePath = Path.Combine(_appFolderOptions.FontsFolder, "msyh.ttc");

                var otherFont = SystemFonts.CreateFont("Microsoft YaHei", 11);
                var otherFontFilePath = Path.Combine(_appFolderOptions.FontsFolder, "msyh.ttc");

                // The first pass picks an installed font and a font file per type. Award and
                // Others switch to simsun.ttc with the other family at size 12.
                switch (input.CertificateType)
                {
                    case CertificateType.Graduation:
                        font = SystemFonts.CreateFont("Microsoft YaHei", 11);
                        fontFilePath = Path.Combine(_appFolderOptions.FontsFolder, "msyh.ttc");
                        break;
                    case CertificateType.Award:
                        font = SystemFonts.CreateFont("NSimSun", 12);
                        fontFilePath = Path.Combine(_appFolderOptions.FontsFolder, "simsun.ttc");
                        break;
                    case CertificateType.Others:
                        font = SystemFonts.CreateFont("NSimSun", 12);
                        fontFilePath = Path.Combine(_appFolderOptions.FontsFolder, "simsun.ttc");
                        break;
                    default:
                        font = SystemFonts.CreateFont("Microsoft YaHei", 11);
                        fontFilePath = Path.Combine(_appFolderOptions.FontsFolder, "msyh.ttc");
                        break;
                }

                // Loads the type's file plus msyh.ttc. For Graduation and the default case, the
                // same file is added twice.
                FontCollection fontCollection = new FontCollection();
                fontCollection.AddCollection(fontFilePath);
                fontCollection.AddCollection(otherFontFilePath);

                // When the loaded files contain this family, it replaces the font chosen above for
                // every type at size 11 regular, including the Award and Others choice.
                if (fontCollection.TryGet("Microsoft YaHei", out FontFamily fontFamily))
                {
                    font = fontFamily.CreateFont(11, FontStyle.Regular);
                }
                // Only Award then moves to the family from simsun.ttc at 14 bold, and only if the
                // loaded files contain it.
                switch (input.CertificateType)
                {
                    case CertificateType.Graduation:
                        break;
                    case CertificateType.Award:
                        if (fontCollection.TryGet("NSimSun", out FontFamily nSimSunFontFamily))
                        {
                            font = nSimSunFontFamily.CreateFont(14, FontStyle.Bold);
                        }
                        break;
                    case CertificateType.Others:
                        break;
                }

                // Graduation and unlisted types keep this RGB color and padding 500. Award and
                // Others switch to black and 470. wordWrap stays true in every case.
                var fontColor = Color.FromRgb(2, 78, 96);
                var padding = 500;
                bool wordWrap = true;
                switch (input.CertificateType)
                {
                    case CertificateType.Graduation:
                        break;
                    case CertificateType.Award:
                        fontColor = Color.Black;
                        padding = 470;
                        wordWrap = true;
                        break;
                    case CertificateType.Others:
                        fontColor = Color.Black;
                        padding = 470;
                        break;
                }

                // Clone draws the description onto a copy, so the loaded background itself is
                // never changed. Both images are disposed by their using blocks.
                using (Image img2 = img.Clone(ctx => ctx.ApplyScalingWaterMark(font, certificateDescription, fontColor, padding, wordWrap)))
                {
                    switch (input.CertificateType)
                    {
                        case CertificateType.Graduation:
                            // Graduation adds the issue date in yyyy-MM-dd form, without word
                            // wrap, using the same font as the description.
                            img2.Mutate(ctx => ctx.ApplyScalingWaterMark(font, issueDate.ToString("yyyy-MM-dd"), Color.Black, 750, false));
                            break;
                        case CertificateType.Award:
                            // Award adds the issuing authority only when that setting has text,
                            // then the issue date built from the localized XyearXmonthXday
                            // template.
                            if (!string.IsNullOrEmpty(certificateIssuingAuthority))
                            {
                                img2.Mutate(ctx => ctx.ApplyIssuingAuthority(font, certificateIssuingAuthority, Color.Black, 2700));
                            }
                            var issueDateString = L["XyearXmonthXday", DateConvertToChineseHelper.NumberToUpper(issueDate.Year),
                                DateConvertToChineseHelper.MonthToUpper(issueDate.Month),
                                DateConvertToChineseHelper.DayToUpper(issueDate.Day)];
                            img2.Mutate(ctx => ctx.ApplyIssueDate(font, issueDateString, Color.Black, 2700));
                            // otherFont is the system YaHei at size 11. When no serial template or
                            // number exists, this draws an empty string.
                            img2.Mutate(ctx => ctx.ApplyScalingWaterMark(otherFont, certificateSerialNumber, Color.Black, 750, false));
                            break;
                        case CertificateType.Others:
                            // Others gets nothing beyond the description and the stamp.
                            break;
                    }

                    // The stamp is drawn for every type and released right after drawing.
                    using (Image stampImg = Image.Load(stampFilePath))
                    {
                        img2.Mutate(ctx => ctx.ApplyScalingWaterMarkImage(stampImg, 1000));
                    }

                    using (MemoryStream stream = new MemoryStream())
                    {
                        // Encodes PNG into memory. ToArray copies the buffer, so the bytes outlive
                        // the stream.
                        await img2.SaveAsync(stream, new PngEncoder());
                        var bytes = stream.ToArray();

                        // Replaces characters that Windows forbids in file names. Slashes become
                        // '、' and the others become spaces. For example, "A/B:C" becomes "A、B C".
                        if (!string.IsNullOrWhiteSpace(studentFullName))
                        {
                            studentFullName = studentFullName.Replace('/', '、')
                            .Replace('\\', '、')
                            .Replace('*', ' ')
                            .Replace('>', ' ')
                            .Replace('<', ' ')
                            .Replace('?', ' ')
                            .Replace(':', ' ')
                            .Replace('"', ' ')
                            .Replace('|', ' ');
                        }

                        // A millisecond timestamp makes repeated requests for the same student
                        // produce different names.
                        var returnFile = new FileDto($"certificate-{studentFullName}-{DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-fff")}.png", "image/png");

                        // The bytes are stored in the temp cache under the token carried by the
                        // returned FileDto, so the caller downloads them with that token.
                        await _tempFileCacheManager.SetFileAsync(returnFile.FileToken, bytes);

                        return returnFile;
                    }
                }
            }
        }

        /// <summary>
        /// Same rendering as GetCertificateAsync. This version also reads the student's Remark into
        /// the file name and writes the PNG under ImagesFolder instead of the temp cache.
        /// </summary>
        public virtual async Task<FileDto> CreateCertificateAsync(CreateCertificateInput input)
        {
            string certificateDescription = string.Empty;
            string studentFullName = string.Empty;
            string termName = string.Empty;
            string certificateDescriptionPlaceHolder = string.Empty;
            string certificateBackgroundImage = "certificate-of-completion-bg.png";
            string certificateStampImage = "sample-academy-stamp1.png";
            string serialNumber = string.Empty;

            var certificateSerialNumberPlaceHolder = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateSerialNumber");
            var certificateSerialNumber = string.Empty;
            var certificateIssuingAuthority = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateIssuingAuthority");

            // Stays empty unless the student is found.
            var remark = string.Empty;

            var queryable = from x in await _leaveSchoolRepository.GetQueryableAsync()
                            where (x.StudentId == input.StudentId)
                            select x;
            var leaveSchool = await AsyncExecuter.FirstOrDefaultAsync(queryable);

            var studentWithNavigationPropertiesQueryResult = await _studentRepository.GetWithNavigationPropertiesAsync(input.StudentId);

            DateTime beginTime = DateTime.Now;

            if (studentWithNavigationPropertiesQueryResult != null)
            {
                beginTime = studentWithNavigationPropertiesQueryResult.Student.CheckInDate ?? studentWithNavigationPropertiesQueryResult.Student.CreationTime;
                studentFullName = studentWithNavigationPropertiesQueryResult.Student.FullName;
                if (studentWithNavigationPropertiesQueryResult.Term != null)
                {
                    termName = studentWithNavigationPropertiesQueryResult.Term.DisplayName;
                }

                serialNumber = studentWithNavigationPropertiesQueryResult.Student.SerialNumber;

                // Read only for the output file name, never drawn on the image.
                remark = studentWithNavigationPropertiesQueryResult.Student.Remark;
            }

            // Checkout time comes from the leave record, otherwise from input.CheckOutDate,
            // otherwise from Clock.Now.
            DateTime checkOutTime = DateTime.Now;
            if (leaveSchool != null)
            {
                checkOutTime = leaveSchool.CheckoutTime;
            }
            else
            {
                checkOutTime = input.CheckOutDate ?? Clock.Now;
            }

            // Same issue-date rule as above: today's local midnight, or the input converted in
            // place with ToLocalTime.
            DateTime issueDate = DateTime.Now.Date;
            if (input.IssueDate != null)
            {
                input.IssueDate = input.IssueDate.Value.ToLocalTime();
            }
            issueDate = input.IssueDate ?? issueDate;

            // Template and background selection is identical to GetCertificateAsync, including
            // Others reading the Award text template.
            switch (input.CertificateType)
            {
                case CertificateType.Graduation:
                    certificateDescriptionPlaceHolder = await _settingProvider.GetOrNullAsync("School.LeaveSchool.Description.CertificateDescriptionPlaceHolder.Graduation");
                    certificateBackgroundImage = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateBackgroundImage.Graduation");
                    if (!string.IsNullOrEmpty(certificateDescriptionPlaceHolder))
                    {
                        certificateDescription = string.Format(certificateDescriptionPlaceHolder
                            , studentFullName
                            , DateConvertToChineseHelper.NumberToUpper(beginTime.Year)
                            , DateConvertToChineseHelper.MonthToUpper(beginTime.Month)
                            , DateConvertToChineseHelper.NumberToUpper(checkOutTime.Year)
                            , DateConvertToChineseHelper.MonthToUpper(checkOutTime.Month)
                            , termName);
                    }

                    break;
                case CertificateType.Award:
                    certificateDescriptionPlaceHolder = await _settingProvider.GetOrNullAsync("School.LeaveSchool.Description.CertificateDescriptionPlaceHolder.Award");
                    certificateBackgroundImage = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateBackgroundImage.Award");
                    if (!string.IsNullOrEmpty(certificateDescriptionPlaceHolder))
                    {
                        certificateDescription = string.Format(certificateDescriptionPlaceHolder
                            , studentFullName
                            );
                    }
                    break;
                case CertificateType.Others:
                    certificateDescriptionPlaceHolder = await _settingProvider.GetOrNullAsync("School.LeaveSchool.Description.CertificateDescriptionPlaceHolder.Award");
                    certificateBackgroundImage = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateBackgroundImage.Others");
                    if (!string.IsNullOrEmpty(certificateDescriptionPlaceHolder))
                    {
                        certificateDescription = string.Format(certificateDescriptionPlaceHolder
                            , studentFullName
                            );
                    }
                    break;
                default:
                    certificateDescriptionPlaceHolder = await _settingProvider.GetOrNullAsync("School.LeaveSchool.Description.CertificateDescriptionPlaceHolder.Graduation");
                    certificateBackgroundImage = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateBackgroundImage.Graduation");
                    if (!string.IsNullOrEmpty(certificateDescriptionPlaceHolder))
                    {
                        certificateDescription = string.Format(certificateDescriptionPlaceHolder
                            , studentFullName
                            , DateConvertToChineseHelper.NumberToUpper(beginTime.Year)
                            , DateConvertToChineseHelper.MonthToUpper(beginTime.Month)
                            , DateConvertToChineseHelper.NumberToUpper(checkOutTime.Year)
                            , DateConvertToChineseHelper.MonthToUpper(checkOutTime.Month)
                            , termName);
                    }

                    break;
            }
            certificateStampImage = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateStampImage");

            // Requires both the template and the student's serial number. Otherwise the Award
            // branch draws an empty string.
            if (!string.IsNullOrEmpty(certificateSerialNumberPlaceHolder) && !string.IsNullOrEmpty(serialNumber))
            {
                certificateSerialNumber = string.Format(certificateSerialNumberPlaceHolder
                , serialNumber);
            }

            var backgroundFilePath = Path.Combine(_appFolderOptions.ImagesFolder, certificateBackgroundImage);
            var stampFilePath = Path.Combine(_appFolderOptions.ImagesFolder, certificateStampImage);

            using (Image img = Image.Load(backgroundFilePath))
            {
                //字体、字号
                var font = SystemFonts.CreateFont("Microsoft YaHei", 11);
                // These defaults apply to unlisted types. CreateFont throws if the host lacks the
                // family.
                var fontFilePath = Path.Combine(_appFolderOptions.FontsFolder, "msyh.ttc");

                var otherFont = SystemFonts.CreateFont("Microsoft YaHei", 11);
                var otherFontFilePath = Path.Combine(_appFolderOptions.FontsFolder, "msyh.ttc");

                switch (input.CertificateType)
                {
                    case CertificateType.Graduation:
                        font = SystemFonts.CreateFont("Microsoft YaHei", 11);
                        fontFilePath = Path.Combine(_appFolderOptions.FontsFolder, "msyh.ttc");
                        break;
                    case CertificateType.Award:
                        font = SystemFonts.CreateFont("NSimSun", 12);
                        fontFilePath = Path.Combine(_appFolderOptions.FontsFolder, "simsun.ttc");
                        break;
                    case CertificateType.Others:
                        font = SystemFonts.CreateFont("NSimSun", 12);
                        fontFilePath = Path.Combine(_appFolderOptions.FontsFolder, "simsun.ttc");
                        break;
                    default:
                        font = SystemFonts.CreateFont("Microsoft YaHei", 11);
                        fontFilePath = Path.Combine(_appFolderOptions.FontsFolder, "msyh.ttc");
                        break;
                }

                // The same two-file collection as above. The override below applies to every type,
                // and Award may then move to 14 bold.
                FontCollection fontCollection = new FontCollection();
                fontCollection.AddCollection(fontFilePath);
                fontCollection.AddCollection(otherFontFilePath);

                if (fontCollection.TryGet("Microsoft YaHei", out FontFamily fontFamily))
                {
                    font = fontFamily.CreateFont(11, FontStyle.Regular);
                }
                switch (input.CertificateType)
                {
                    case CertificateType.Graduation:
                        break;
                    case CertificateType.Award:
                        if (fontCollection.TryGet("NSimSun", out FontFamily nSimSunFontFamily))
                        {
                            font = nSimSunFontFamily.CreateFont(14, FontStyle.Bold);
                        }
                        break;
                    case CertificateType.Others:
                        break;
                }

                // Graduation keeps this color and padding 500. Award and Others use black and 470.
                var fontColor = Color.FromRgb(2, 78, 96);
                var padding = 500;
                bool wordWrap = true;
                switch (input.CertificateType)
                {
                    case CertificateType.Graduation:
                        break;
                    case CertificateType.Award:
                        fontColor = Color.Black;
                        padding = 470;
                        wordWrap = true;
                        break;
                    case CertificateType.Others:
                        fontColor = Color.Black;
                        padding = 470;
                        break;
                }

                // The description is drawn on a clone, leaving the loaded background unchanged.
                using (Image img2 = img.Clone(ctx => ctx.ApplyScalingWaterMark(font, certificateDescription, fontColor, padding, wordWrap)))
                {
                    switch (input.CertificateType)
                    {
                        case CertificateType.Graduation:
                            img2.Mutate(ctx => ctx.ApplyScalingWaterMark(font, issueDate.ToString("yyyy-MM-dd"), Color.Black, 750, false));
                            break;
                        case CertificateType.Award:
                            if (!string.IsNullOrEmpty(certificateIssuingAuthority))
                            {
                                img2.Mutate(ctx => ctx.ApplyIssuingAuthority(font, certificateIssuingAuthority, Color.Black, 2700));
                            }
                            var issueDateString = L["XyearXmonthXday", DateConvertToChineseHelper.NumberToUpper(issueDate.Year),
                                DateConvertToChineseHelper.MonthToUpper(issueDate.Month),
                                DateConvertToChineseHelper.DayToUpper(issueDate.Day)];
                            img2.Mutate(ctx => ctx.ApplyIssueDate(font, issueDateString, Color.Black, 2700));
                            // Draws with the system family at size 11. When there is no serial
                            // template or number, the string is empty.
                            img2.Mutate(ctx => ctx.ApplyScalingWaterMark(otherFont, certificateSerialNumber, Color.Black, 750, false));
                            break;
                        case CertificateType.Others:
                            break;
                    }

                    // The stamp is drawn for every type before encoding.
                    using (Image stampImg = Image.Load(stampFilePath))
                    {
                        img2.Mutate(ctx => ctx.ApplyScalingWaterMarkImage(stampImg, 1000));
                    }

                    using (MemoryStream stream = new MemoryStream())
                    {
                        await img2.SaveAsync(stream, new PngEncoder());
                        var bytes = stream.ToArray();

                        if (!string.IsNullOrWhiteSpace(studentFullName))
                        {
                            studentFullName = studentFullName.Replace('/', '、')
                            .Replace('\\', '、')
                            .Replace('*', ' ')
                            .Replace('>', ' ')
                            .Replace('<', ' ')
                            .Replace('?', ' ')
                            .Replace(':', ' ')
                            .Replace('"', ' ')
                            .Replace('|', ' ');
                        }
                        // The remark goes through the same character replacement as the name, so
                        // it cannot add separators to the path.
                        if (!string.IsNullOrWhiteSpace(remark))
                        {
                            remark = remark.Replace('/', '、')
                            .Replace('\\', '、')
                            .Replace('*', ' ')
                            .Replace('>', ' ')
                            .Replace('<', ' ')
                            .Replace('?', ' ')
                            .Replace(':', ' ')
                            .Replace('"', ' ')
                            .Replace('|', ' ');
                        }

                        // Example: name "A B" and remark "x:y" give "A B-x y-" plus the timestamp
                        // and ".png". Unlike the cached version, there is no "certificate-"
                        // prefix.
                        var fileName = $"{studentFullName}-{remark}-{DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-fff")}.png";
                        var returnFile = new FileDto(fileName, "image/png");

                        // Host-side calls, where no tenant is set, go into a folder named "host".
                        var tenant = CurrentTenant.Id == null ? "host" : CurrentTenant.Id.ToString();

                        //将bytes输出到本地文件
                        var tenantCertificatesFolder = $"{_appFolderOptions.ImagesFolder}/certificates/{tenant}";
                        // ZipFileName is inserted as given, so the resolved folder is checked to
                        // stay under the tenant's certificates folder before any directory is
                        // created.
                        var path = $"{_appFolderOptions.ImagesFolder}/certificates/{tenant}/{input.ZipFileName}/{DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd")}";
                        if (!IsInsideFolder(path, tenantCertificatesFolder))
                        {
                            throw new ArgumentException("Invalid zip file name.", nameof(input));
                        }
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }

                        string filepath = $"{_appFolderOptions.ImagesFolder}/certificates/{tenant}/{input.ZipFileName}/{DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd")}/{fileName}";
                        // Checks that the complete file path stays inside the dated folder built
                        // above. A violation throws before anything is written.
                        if (!IsInsideFolder(filepath, path))
                        {
                            throw new ArgumentException("Invalid file name.", nameof(input));
                        }
                      
                        // An existing file with the same name is deleted first, so the new PNG
                        // fully replaces it.
                        if (File.Exists(filepath))
                        {
                            File.Delete(filepath);
                        }

                        using (FileStream fs = File.Create(filepath))
                        {
                            await fs.WriteAsync(bytes, 0, bytes.Length);
                        }

                        // The bytes go only to disk on this path. The returned FileDto's token has
                        // nothing stored in the temp cache.
                        return returnFile;
                    }
                }
            }
        }

        /// <summary>
        /// Resolves both paths with GetFullPath, which collapses ".." segments, and adds one
        /// trailing separator to the folder. For example, "/img/certificates/hostile" then does not
        /// count as inside "/img/certificates/host". The comparison is ordinal, so case differences
        /// count as mismatches.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            var fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullFolder, StringComparison.Ordinal);
        }

    }
}
