/*
 * Handles school leave requests. It lists and reads leaves together with the applicant's identity
 * user, creates single or bulk leaves along with their approver and approval-record rows, edits or
 * extends leaves, and closes a leave when the student reports back. The write paths share a
 * pattern: Duration is set in hours from EndTime minus BeginTime, ApprovalState is set to
 * Approver, LeaveState is derived from the clock, and the rows are then written through the
 * repositories. Create and bulk create publish a created event, extend publishes an extended
 * event, and report back publishes a completed event. Create, bulk create and update also record a
 * leave change through the leave manager. Report back defers its event and its reward-point
 * deductions until the unit of work has completed.
 */
using Zaltavan.Core;
using Zaltavan.School.Shared;
using Zaltavan.School.Students;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Content;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.PermissionManagement;
using Volo.Abp.BlobStoring;
using Volo.Abp.Settings;
using Zaltavan.School.Permissions;
using Zaltavan.School.Approvals;
using Zaltavan.School.RewardPoints;
using Zaltavan.School.Localization;
using Volo.Abp.Users;
using Volo.Abp.ObjectExtending;
using Volo.Abp;
using Volo.Abp.Identity;
using Volo.Abp.EventBus.Distributed;

namespace Zaltavan.School.Approvals
{

    /// <summary>
    /// Every method requires the default leave permission, and some methods add a stricter one.
    /// Because remote service is disabled, ABP does not expose this class as an auto API
    /// controller.
    /// </summary>
    [Authorize(SchoolPermissions.Leaves.Default)]
    [RemoteService(IsEnabled = false)]
    public class LeavesAppService : ApplicationService, ILeavesAppService
    {
        private readonly ILeaveRepository _leaveRepository;
        /// <summary>
        /// Identity users. These resolve the applicant of each leave and back the user lookup.
        /// </summary>
        private readonly IRepository<IdentityUser, Guid> _appUserRepository;
        private readonly IDistributedEventBus _distributedEventBus;
        private readonly IApproverRepository _approverRepository;
        private readonly IApprovalRecordRepository _approvalRecordRepository;
        private readonly IStudentRepository _studentRepository;
        /// <summary>
        /// Used only by report back, to read the student's leave state and to set the student back
        /// on campus.
        /// </summary>
        private readonly StudentManager _studentManager;
        private readonly ISettingProvider _settingProvider;
        private readonly IRewardPointsManager _rewardPointsManager;
        /// <summary>
        /// Supplies serial numbers and the overlap check for unfinished leaves, and writes the
        /// leave change entries.
        /// </summary>
        private readonly ILeaveManager _leaveManager;

        public LeavesAppService(
            ILeaveRepository leaveRepository, 
            IRepository<IdentityUser, Guid> appUserRepository,
            IDistributedEventBus distributedEventBus,
            IApproverRepository approverRepository,
            IApprovalRecordRepository approvalRecordRepository,
            IStudentRepository studentRepository,
            StudentManager studentManager,
            ISettingProvider settingProvider,
            IRewardPointsManager rewardPointsManager,
            ILeaveManager leaveManager
            )
        {
            _leaveRepository = leaveRepository;
            _appUserRepository = appUserRepository;
            _distributedEventBus = distributedEventBus;
            _approverRepository = approverRepository;
            _approvalRecordRepository = approvalRecordRepository;
            _studentRepository = studentRepository;
            _studentManager = studentManager;
            _settingProvider = settingProvider;
            _rewardPointsManager = rewardPointsManager;
            _leaveManager = leaveManager;
            // Makes L[...] resolve its keys against SchoolResource. Every user-facing message and
            // event label in this class depends on this.
            LocalizationResource = typeof(SchoolResource);
        }

        /// <summary>
        /// Both repository calls get the same filter arguments, so TotalCount counts the whole
        /// filtered set rather than one page.
        /// </summary>
        public virtual async Task<PagedResultDto<LeaveWithNavigationPropertiesDto>> GetListAsync(GetLeavesInput input)
        {
            var totalCount = await _leaveRepository.GetCountAsync(input.FilterText, input.Number, input.LeaveType, input.BeginTimeMin, input.BeginTimeMax, input.EndTimeMin, input.EndTimeMax, input.ClosedTimeMin, input.ClosedTimeMax, input.DurationMin, input.DurationMax, input.Reason, input.LeaveState, input.ApprovalState, input.ApplicantId);
            var items = await _leaveRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Number, input.LeaveType, input.BeginTimeMin, input.BeginTimeMax, input.EndTimeMin, input.EndTimeMax, input.ClosedTimeMin, input.ClosedTimeMax, input.DurationMin, input.DurationMax, input.Reason, input.LeaveState, input.ApprovalState, input.ApplicantId, input.Sorting, input.MaxResultCount, input.SkipCount);
            foreach (var item in items)
            {
                // ActualDuration is filled in only for closed leaves. For example, BeginTime 08:00
                // and ClosedTime 10:30 give 2.5 hours. Open leaves keep the mapped default.
                if (item.Leave.ClosedTime.HasValue)
                {
                    item.ActualDuration = (item.Leave.ClosedTime.Value - item.Leave.BeginTime).TotalHours;
                }
                // Each item runs its own user query. FirstOrDefaultAsync leaves AppUser null when
                // no user matches ApplicantId.
                item.AppUser = await _appUserRepository.FirstOrDefaultAsync(e => e.Id == item.Leave.ApplicantId);
            }
            return new PagedResultDto<LeaveWithNavigationPropertiesDto>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<LeaveWithNavigationProperties>, List<LeaveWithNavigationPropertiesDto>>(items)
            };
        }

        public virtual async Task<LeaveWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            var result = ObjectMapper.Map<LeaveWithNavigationProperties, LeaveWithNavigationPropertiesDto>
                (await _leaveRepository.GetWithNavigationPropertiesAsync(id));
            // An empty ApplicantId skips the user lookup. Otherwise the repository's GetAsync is
            // used, which throws when no user with that id exists.
            if (result.Leave.ApplicantId != Guid.Empty)
            {
                var appUser = await _appUserRepository.GetAsync(result.Leave.ApplicantId);
                result.AppUser = ObjectMapper.Map<IdentityUser, IdentityUserDto>(appUser);
            }
            return result;
        }

        public virtual async Task<LeaveDto> GetAsync(Guid id)
        {
            return ObjectMapper.Map<Leave, LeaveDto>(await _leaveRepository.GetAsync(id));
        }

        /// <summary>
        /// Returns a new, empty LeaveDto instead of null when there is no student user or no active
        /// leave, so callers must inspect the returned fields.
        /// </summary>
        public virtual async Task<LeaveDto> GetStudentActiveLeaveAsync(Guid studentId)
        {
            var result = new LeaveDto();
            var student = await _studentRepository.GetAsync(studentId);
            if(student != null)
            {
                if (student.AppUserId.HasValue)
                {
                    // "Active" relies on the numeric order of LeaveStatus: any state ordered
                    // before Returned counts. When several match, the most recently created one
                    // wins.
                    var leaveQuery = (await _leaveRepository.GetQueryableAsync())
                        .Where(x =>
                            x.ApplicantId == student.AppUserId &&
                            x.LeaveState < LeaveStatus.Returned)
                        .OrderByDescending(x => x.CreationTime);

                    var activeLeave = await AsyncExecuter.FirstOrDefaultAsync(leaveQuery);
                    if(activeLeave != null)
                    {
                        result = ObjectMapper.Map<Leave, LeaveDto>(activeLeave);
                    }
                    
                }
            }
            return result;
        }

        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input)
        {
            // The filter matches user name, name, surname, or surname followed directly by name.
            // For example, surname "Li" and name "Wei" match the filter "LiWei". A blank filter
            // returns all users.
            var query = (await _appUserRepository.GetQueryableAsync())
                .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                    x => x.UserName != null && x.UserName.Contains(input.Filter) ||
                             x.Name != null && x.Name.Contains(input.Filter) ||
                             x.Surname != null && x.Surname.Contains(input.Filter) ||
                             x.Surname != null && x.Name != null && (x.Surname + x.Name).Contains(input.Filter)
                    );

            // The page is taken from the filtered query with skip and max counts and is
            // materialised through the dynamic LINQ list extension.
            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<IdentityUser>();
            // Counts the unpaged filtered query, so TotalCount is the number of matches rather
            // than the page size.
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<IdentityUser>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        /// <summary>
        /// Requires the delete permission on top of the class-level one.
        /// </summary>
        [Authorize(SchoolPermissions.Leaves.Delete)]
        public virtual async Task DeleteAsync(Guid id)
        {
            await _leaveRepository.DeleteAsync(id);
        }

        [Authorize(SchoolPermissions.Leaves.Create)]
        public virtual async Task<LeaveDto> CreateAsync(LeaveCreateDto input)
        {
            // A default Guid means the applicant was not supplied, so creation is refused before
            // anything is read or written.
            if (input.ApplicantId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["AppUser"]]);
            }
            // Equal begin and end times are rejected too, so Duration is always positive.
            if(input.EndTime <= input.BeginTime)
            {
                throw new UserFriendlyException(L["LeaveEndTimeMustGreaterThanBeginTime"]);
            }
            var leave = ObjectMapper.Map<LeaveCreateDto, Leave>(input);
            // The tenant comes from the current context, not from the input.
            leave.TenantId = CurrentTenant.Id;

            // 生成新的请假单编号
            leave.Number = await _leaveManager.GetNewSerialNumberAsync(CurrentTenant.Id);

            // Fractional hours. For example, 09:00 to 11:45 gives 2.75.
            leave.Duration = (leave.EndTime - leave.BeginTime).TotalHours;

            // 审批状态设置为 当前审批人
            leave.ApprovalState = ApprovalStatus.Approver;

            // 起始时间比当前时间大，表示尚未请假；起始时间比当前时间小，表示已经请假；
            if (leave.BeginTime < Clock.Now)
            {
                // Only a start strictly before now counts as already left. A start exactly at now
                // falls to the final branch and, like a future start, becomes NotLeave.
                leave.LeaveState = LeaveStatus.Leaved;
            }
            else if (leave.BeginTime > Clock.Now)
            {
                leave.LeaveState = LeaveStatus.NotLeave;
            }
            else
            {
                leave.LeaveState = LeaveStatus.NotLeave;
            }

            // The overlap check runs before the insert, so nothing is written when it throws.
            if (await _leaveManager.IsExistingNotCompletedLeaveAsync(leave.TenantId, leave.ApplicantId, leave.BeginTime, leave.EndTime))
            {
                throw new UserFriendlyException(L["CurrentApplicantHasNotCompletedLeave"]);
            }

            // The inserted entity supplies leave.Id, which the approver and approval-record rows
            // below point to.
            leave = await _leaveRepository.InsertAsync(leave);

            // 插入审批人记录
            if (input.ApproverUserIds.Count > 0)
            {
                // Each approver user id produces one Approver, created already in Approver state
                // with the "Agreed" remark and a timestamp, plus one ApprovalRecord. The record's
                // ApproverId is the new Approver row's Id, not the user id. An empty list creates
                // neither.
                List<Approver> approvers = new List<Approver>();
                List<ApprovalRecord> approvalRecords = new List<ApprovalRecord>();
                foreach (var userId in input.ApproverUserIds)
                {
                    var ap = new Approver(GuidGenerator.Create(),
                        ApprovalType.Personal,
                        ApprovalStatus.Approver,
                        L["Agreed"],
                        L["AgreedAtDateTime", Clock.Now],
                        leave.Id, userId);
                    ap.TenantId = CurrentTenant.Id;
                    approvers.Add(ap);

                    var ar = new ApprovalRecord(GuidGenerator.Create(), L["AgreedAtDateTime", Clock.Now], L["Agreed"], leave.Id);
                    ar.TenantId = CurrentTenant.Id;
                    ar.ApproverId = ap.Id;
                    approvalRecords.Add(ar);
                }
                // Approvers are inserted before the records that refer to them.
                await _approverRepository.InsertManyAsync(approvers);
                await _approvalRecordRepository.InsertManyAsync(approvalRecords);
            }

            // The two true flags ask ABP to publish when the unit of work completes and through
            // the outbox when one is configured. DurationLocalizedName uses hours plus the minutes
            // component above one hour: 2h30m gives "2" and "30". Otherwise it uses total minutes:
            // 45m gives "45", and exactly one hour, not being greater than 1, gives "60".
            await _distributedEventBus.PublishAsync(new LeaveCreatedEto
            {
                TenantId = leave.TenantId,
                ApplicantId = leave.ApplicantId,
                Number = leave.Number,
                LeaveType = leave.LeaveType,
                LeaveTypeLocalizedName = L["Enum:LeaveType." + leave.LeaveType.ToString()],
                Reason = leave.Reason,
                BeginTime = leave.BeginTime,
                EndTime = leave.EndTime,
                Duration = leave.Duration,
                DurationLocalizedName = (leave.EndTime - leave.BeginTime).TotalHours > 1 ?
                    L["XhourXminute", ((int)(leave.EndTime - leave.BeginTime).TotalHours).ToString("N0"), (leave.EndTime - leave.BeginTime).Minutes.ToString()] :
                    L["Xminute", (leave.EndTime - leave.BeginTime).TotalMinutes.ToString("N0")],
                CreatorUserId = leave.CreatorId,
                ClosedTime = leave.ClosedTime
            }, true, true);

            // Writes a change entry with reason NewLeave for the current user, whatever state was
            // derived above.
            await _leaveManager.CreateLeaveChangeAsync(leave.TenantId, leave.Id, leave.LeaveState, LeaveChangeReason.NewLeave, CurrentUser.Id);

            // 主动保存，为了提示发送微信消息时，能够取到正确的学生信息
            await CurrentUnitOfWork.SaveChangesAsync();

            return ObjectMapper.Map<Leave, LeaveDto>(leave);
        }

        /// <summary>
        /// Creates one leave per applicant and returns how many were built. Any failure inside the
        /// loop throws before the batched inserts, so either the whole batch is written or none of
        /// it is.
        /// </summary>
        [Authorize(SchoolPermissions.Leaves.Create)]
        public virtual async Task<int> BulkCreateAsync(LeaveBulkCreateDto input)
        {
            // The times are validated once, because every leave in the batch shares them.
            if (input.EndTime <= input.BeginTime)
            {
                throw new UserFriendlyException(L["LeaveEndTimeMustGreaterThanBeginTime"]);
            }
            var createdCount = 0;
            List<Leave> leaves = new List<Leave>();
            List<Approver> approvers = new List<Approver>();
            List<ApprovalRecord> approvalRecords = new List<ApprovalRecord>();
            // An empty applicant list writes nothing, publishes nothing and returns 0.
            if (input.ApplicantIds.Count > 0)
            {
                // Finds the most recently created leave since the start of today. Its number seeds
                // the day's running sequence.
                var lastLeaveQuery = (await _leaveRepository.GetQueryableAsync())
                    .Where(l => l.CreationTime >= Clock.Now.Date)
                    .OrderByDescending(l => l.CreationTime);

                var lastLeave = await AsyncExecuter.FirstOrDefaultAsync(lastLeaveQuery);
                var startNumber = 0;
                // The prefix is the year followed by the month and day, each padded to two digits.
                // For example, month 3 becomes "03".
                string snPrefix = (Clock.Now.Year.ToString() + CommonHelper.FillZero(Clock.Now.Month, 2) + CommonHelper.FillZero(Clock.Now.Day, 2));
                if(lastLeave != null)
                {
                    var lastNumber = lastLeave.Number;
                    if (!string.IsNullOrEmpty(lastNumber))
                    {
                        // The last four characters of the previous number are its sequence. For
                        // example, a number ending in "0042" gives 42, so the first leave in this
                        // batch gets 0043.
                        startNumber = int.Parse(lastNumber.Substring(lastNumber.Length - 4, 4));
                    }
                }
                foreach (var applicantId in input.ApplicantIds)
                {
                    // Default ids are skipped and do not count toward the returned total.
                    if (applicantId != default)
                    {
                        // The student is used only for the name in the overlap error. When no
                        // student matches, that name is null.
                        var studentQueryable = (await _studentRepository.GetQueryableAsync())
                                .Where(s => s.AppUserId == applicantId);
                        var student = await AsyncExecuter.FirstOrDefaultAsync(studentQueryable);
                        var leave = ObjectMapper.Map<LeaveBulkCreateDto, Leave>(input);
                        // The Id is assigned here because the leave is not inserted until after
                        // the loop, and the approver rows need leave.Id now.
                        leave.Id = GuidGenerator.Create();
                        leave.ApplicantId = applicantId;
                        leave.TenantId = CurrentTenant.Id;

                        // Pre-increment, so consecutive applicants get consecutive numbers
                        // starting one past the last stored sequence.
                        leave.Number = snPrefix + CommonHelper.FillZero(++startNumber, 4);
                        leave.Duration = (leave.EndTime - leave.BeginTime).TotalHours;

                        // 审批状态设置为 当前审批人
                        leave.ApprovalState = ApprovalStatus.Approver;

                        // 起始时间比当前时间大，表示尚未请假；起始时间比当前时间小，表示已经请假；
                        if (leave.BeginTime < Clock.Now)
                        {
                            leave.LeaveState = LeaveStatus.Leaved;
                        }
                        else if (leave.BeginTime > Clock.Now)
                        {
                            leave.LeaveState = LeaveStatus.NotLeave;
                        }
                        else
                        {
                            leave.LeaveState = LeaveStatus.NotLeave;
                        }
                        // Leaves built earlier in this loop have not been inserted yet. A throw
                        // here aborts the batch before any insert runs.
                        if (await _leaveManager.IsExistingNotCompletedLeaveAsync(leave.TenantId, leave.ApplicantId, leave.BeginTime, leave.EndTime))
                        {
                            throw new UserFriendlyException(L["ApplicantHasNotCompletedLeave", student?.FullName]);
                        }

                        // 插入审批人记录
                        if (input.ApproverUserIds.Count > 0)
                        {
                            // Approver and record pairs for every leave accumulate in the shared
                            // lists, using the same pairing rule as single create.
                            foreach (var userId in input.ApproverUserIds)
                            {
                                var ap = new Approver(GuidGenerator.Create(),
                                    ApprovalType.Personal,
                                    ApprovalStatus.Approver,
                                    L["Agreed"],
                                    L["AgreedAtDateTime", Clock.Now],
                                    leave.Id, userId);
                                ap.TenantId = CurrentTenant.Id;
                                approvers.Add(ap);

                                var ar = new ApprovalRecord(GuidGenerator.Create(), L["AgreedAtDateTime", Clock.Now], L["Agreed"], leave.Id);
                                ar.TenantId = CurrentTenant.Id;
                                ar.ApproverId = ap.Id;
                                approvalRecords.Add(ar);
                            }
                        }

                        leaves.Add(leave);
                        createdCount++;
                    }
                }
                // All leaves are inserted first, then the approvers and records that reference
                // them, followed by the explicit save below.
                await _leaveRepository.InsertManyAsync(leaves);
                await _approverRepository.InsertManyAsync(approvers);
                await _approvalRecordRepository.InsertManyAsync(approvalRecords);
                // 主动保存，为了提示发送微信消息时，能够取到正确的学生信息
                await CurrentUnitOfWork.SaveChangesAsync();

                // Events and change entries are produced per leave only after the save, so each
                // runs against rows that are already persisted.
                foreach (var leave in leaves)
                {
                    await _distributedEventBus.PublishAsync(new LeaveCreatedEto
                    {
                        TenantId = leave.TenantId,
                        ApplicantId = leave.ApplicantId,
                        Number = leave.Number,
                        LeaveType = leave.LeaveType,
                        LeaveTypeLocalizedName = L["Enum:LeaveType." + leave.LeaveType.ToString()],
                        Reason = leave.Reason,
                        BeginTime = leave.BeginTime,
                        EndTime = leave.EndTime,
                        Duration = leave.Duration,
                        DurationLocalizedName = (leave.EndTime - leave.BeginTime).TotalHours > 1 ?
                            L["XhourXminute", ((int)(leave.EndTime - leave.BeginTime).TotalHours).ToString("N0"), (leave.EndTime - leave.BeginTime).Minutes.ToString()] :
                            L["Xminute", (leave.EndTime - leave.BeginTime).TotalMinutes.ToString("N0")],
                        CreatorUserId = leave.CreatorId,
                        ClosedTime = leave.ClosedTime
                    }, true, true);

                    await _leaveManager.CreateLeaveChangeAsync(leave.TenantId, leave.Id, leave.LeaveState, LeaveChangeReason.NewLeave, CurrentUser.Id);
                }
            }
            // Equals the number of non-default applicant ids, because the loop throws rather than
            // skipping any of the others.
            return createdCount;
        }

        /// <summary>
        /// Requires the edit permission. The stored times are replaced by the input times, and
        /// LeaveState is re-derived from the clock.
        /// </summary>
        [Authorize(SchoolPermissions.Leaves.Edit)]
        public virtual async Task<LeaveDto> UpdateAsync(Guid id, LeaveUpdateDto input)
        {
            // A default Guid means the applicant was not supplied. The update is refused before
            // the stored leave is read.
            if (input.ApplicantId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["AppUser"]]);
            }

            var beginTime = input.BeginTime;
            var endTime = input.EndTime;
            var closedTime = input.ClosedTime;

            if (endTime <= beginTime)
            {
                throw new UserFriendlyException(L["LeaveEndTimeMustGreaterThanBeginTime"]);
            }
            var leave = (await _leaveRepository.GetAsync(id));
            // The stored ClosedTime, not the one from the input, decides below whether the leave
            // is forced to Returned.
            closedTime = leave.ClosedTime;

            // Copies the input onto the tracked entity, so fields not mapped from the input keep
            // their stored values.
            ObjectMapper.Map(input, leave);
            leave.Duration = (leave.EndTime - leave.BeginTime).TotalHours;
            // 审批状态设置为 当前审批人
            leave.ApprovalState = ApprovalStatus.Approver;

            // 起始时间比当前时间大，表示尚未请假；起始时间比当前时间小，表示已经请假；

            if (Clock.Now > leave.BeginTime && Clock.Now < leave.EndTime)
            {
                leave.LeaveState = LeaveStatus.Leaved;
            }
            else if (Clock.Now > leave.EndTime)
            {
                // Keeps Returned and any later state when the end time has passed.
                if (leave.LeaveState < LeaveStatus.Returned)
                {
                    leave.LeaveState = LeaveStatus.Overdue;
                }
            }
            else
            {
                leave.LeaveState = LeaveStatus.NotLeave;
            }

            // A leave that was already closed stays Returned, with its original closing time,
            // whatever the new times are.
            if (closedTime.HasValue)
            {
                leave.ClosedTime = closedTime;
                leave.LeaveState = LeaveStatus.Returned;
            }

            leave = await _leaveRepository.UpdateAsync(leave);

            // Approvers are synchronised only when the input list is non-empty, so an empty list
            // leaves the existing approvers untouched. Missing users get an Approver and a record,
            // and approvers whose user id is no longer listed are deleted. Their approval records
            // are not removed here.
            if (input.ApproverUserIds.Count > 0)
            {
                var queryable = (await _approverRepository.GetQueryableAsync())
                    .Where(a => a.ApprovalId == leave.Id);
                var existingApprovers = await AsyncExecuter.ToListAsync(queryable);
                var existingApproverUserIds = new List<Guid>();
                foreach (var approver in existingApprovers)
                {
                    existingApproverUserIds.Add(approver.ApproverId);
                }
                var newApprovers = new List<Approver>();
                var deletingApprovers = new List<Approver>();
                var approvalRecords = new List<ApprovalRecord>();
                foreach (var userId in input.ApproverUserIds)
                {
                    if (!existingApproverUserIds.Contains(userId))
                    {
                        var ap = new Approver(GuidGenerator.Create(),
                            ApprovalType.Personal,
                            ApprovalStatus.Approver,
                            L["Agreed"],
                            L["AgreedAtDateTime", Clock.Now],
                            leave.Id, userId);
                        ap.TenantId = CurrentTenant.Id;
                        newApprovers.Add(ap);

                        var ar = new ApprovalRecord(GuidGenerator.Create(), L["AgreedAtDateTime", Clock.Now], L["Agreed"], leave.Id);
                        ar.TenantId = CurrentTenant.Id;
                        ar.ApproverId = ap.Id;
                        approvalRecords.Add(ar);
                    }
                }
                if (newApprovers.Count > 0)
                {
                    await _approverRepository.InsertManyAsync(newApprovers);
                    await _approvalRecordRepository.InsertManyAsync(approvalRecords);
                }
                foreach (var existingApproverUserId in existingApproverUserIds)
                {
                    if (!input.ApproverUserIds.Contains(existingApproverUserId))
                    {
                        // Each removed user is looked up again by leave and user id to get the
                        // Approver row to delete.
                        var approverQueryable = (await _approverRepository.GetQueryableAsync())
                            .Where(a => a.ApprovalId == leave.Id && a.ApproverId == existingApproverUserId);
                        var approver = await AsyncExecuter.FirstOrDefaultAsync(approverQueryable);
                        if (approver != null)
                        {
                            deletingApprovers.Add(approver);
                        }
                    }
                }
                if (deletingApprovers.Count > 0)
                {
                    await _approverRepository.DeleteManyAsync(deletingApprovers);
                }
            }

            // Maps the final state to a change reason: Overdue is reported as Leaved, Canceled as
            // Returned, and any other state falls back to NewLeave.
            LeaveChangeReason reason;
            switch (leave.LeaveState)
            {
                case LeaveStatus.NotLeave: reason = LeaveChangeReason.NewLeave; break;
                case LeaveStatus.Leaved: reason = LeaveChangeReason.Leaved; break;
                case LeaveStatus.Overdue: reason = LeaveChangeReason.Leaved; break;
                case LeaveStatus.Returned: reason = LeaveChangeReason.Returned; break;
                case LeaveStatus.Canceled: reason = LeaveChangeReason.Returned; break;
                default: reason = LeaveChangeReason.NewLeave; break;
            }

            await _leaveManager.CreateLeaveChangeAsync(leave.TenantId, leave.Id, leave.LeaveState, reason, CurrentUser.Id);

            // 主动保存，为了提示发送微信消息时，能够取到正确的学生信息
            await CurrentUnitOfWork.SaveChangesAsync();

            return ObjectMapper.Map<Leave, LeaveDto>(leave);
        }

        /// <summary>
        /// Requires the edit permission. Moves only the end later, keeping the original begin time,
        /// applicant and leave type.
        /// </summary>
        [Authorize(SchoolPermissions.Leaves.Edit)]
        public virtual async Task<LeaveDto> ExtendAsync(Guid id, LeaveUpdateDto input)
        {
            var leave = await _leaveRepository.GetAsync(id);
            if (leave == null)
            {
                throw new Exception("Not found the specified leave");
            }
            // The stored times are captured before mapping: begin is restored after the mapper
            // overwrites it, and the old end is the base for the extension length.
            var beginTime = leave.BeginTime;
            var endTime = leave.EndTime;

            // The new end must be strictly later than the stored end, not just later than the
            // begin.
            if (input.EndTime <= endTime)
            {
                throw new UserFriendlyException(L["LeaveExtendedTimeMustGreaterThanEndTime"]);
            }

            if(leave.ApplicantId != input.ApplicantId)
            {
                throw new UserFriendlyException(L["LeaveExtendNotAllowChangeTheApplicant"]);
            }
            if (leave.LeaveType != input.LeaveType)
            {
                throw new UserFriendlyException(L["LeaveExtendNotAllowChangeTheLeaveType"]);
            }
            ObjectMapper.Map(input, leave);
            leave.BeginTime = beginTime;
            // Duration covers the whole leave. For example, begin 08:00, old end 12:00 and new end
            // 14:30 give 6.5.
            leave.Duration = (leave.EndTime - leave.BeginTime).TotalHours;
            // 审批状态设置为 当前审批人
            leave.ApprovalState = ApprovalStatus.Approver;

            // 起始时间比当前时间大，表示尚未请假；起始时间比当前时间小，表示已经请假；

            if (Clock.Now > leave.BeginTime)
            {
                leave.LeaveState = LeaveStatus.Leaved;
            }

            leave = await _leaveRepository.UpdateAsync(leave);

            // Only when approver ids are given: new users get an Approver plus an
            // "ExtendedLeaveAgreed" record, existing users get only a new record on their existing
            // Approver row, and unlisted users are removed. The extended event is published only
            // inside this branch. Its Duration is the added time alone: old end 12:00 and new end
            // 14:30 give 2.5, shown as "2" and "30".
            if (input.ApproverUserIds.Count > 0)
            {
                var queryable = (await _approverRepository.GetQueryableAsync())
                    .Where(a => a.ApprovalId == leave.Id);
                var existingApprovers = await AsyncExecuter.ToListAsync(queryable);
                var existingApproverUserIds = new List<Guid>();
                foreach (var approver in existingApprovers)
                {
                    existingApproverUserIds.Add(approver.ApproverId);
                }
                var newApprovers = new List<Approver>();
                var deletingApprovers = new List<Approver>();
                var approvalRecords = new List<ApprovalRecord>();
                foreach (var userId in input.ApproverUserIds)
                {
                    if (!existingApproverUserIds.Contains(userId))
                    {
                        var ap = new Approver(GuidGenerator.Create(),
                            ApprovalType.Personal,
                            ApprovalStatus.Approver, 
                            L["ExtendedLeaveAgreed"], 
                            L["AgreedAtDateTime", Clock.Now],
                            leave.Id, userId);
                        ap.TenantId = CurrentTenant.Id;
                        newApprovers.Add(ap);

                        var ar = new ApprovalRecord(GuidGenerator.Create(), L["AgreedAtDateTime", Clock.Now], L["ExtendedLeaveAgreed"], leave.Id);
                        ar.TenantId = CurrentTenant.Id;
                        ar.ApproverId = ap.Id;
                        approvalRecords.Add(ar);
                    }
                    else
                    {
                        var approverQueryable = (await _approverRepository.GetQueryableAsync())
                            .Where(a => a.ApprovalId == leave.Id && a.ApproverId == userId);
                        // The user is in the existing list, so an Approver row for this leave and
                        // user exists, and its Id links the new record.
                        var approver = await AsyncExecuter.FirstOrDefaultAsync(approverQueryable);

                        var ar = new ApprovalRecord(GuidGenerator.Create(), L["AgreedAtDateTime", Clock.Now], L["ExtendedLeaveAgreed"], leave.Id);
                        ar.TenantId = CurrentTenant.Id;
                        ar.ApproverId = approver.Id;
                        approvalRecords.Add(ar);
                    }
                }
                if (newApprovers.Count > 0)
                {
                    await _approverRepository.InsertManyAsync(newApprovers);
                }
                if(approvalRecords.Count > 0)
                {
                    await _approvalRecordRepository.InsertManyAsync(approvalRecords);
                }
                foreach (var existingApproverUserId in existingApproverUserIds)
                {
                    if (!input.ApproverUserIds.Contains(existingApproverUserId))
                    {
                        var approverQueryable = (await _approverRepository.GetQueryableAsync())
                            .Where(a => a.ApprovalId == leave.Id && a.ApproverId == existingApproverUserId);
                        var approver = await AsyncExecuter.FirstOrDefaultAsync(approverQueryable);
                        if (approver != null)
                        {
                            deletingApprovers.Add(approver);
                        }
                    }
                }
                if(deletingApprovers.Count > 0)
                {
                    await _approverRepository.DeleteManyAsync(deletingApprovers);
                }

                // 发送延长请假通知消息
                await _distributedEventBus.PublishAsync(new LeaveExtendedEto
                {
                    TenantId = leave.TenantId,
                    ApplicantId = leave.ApplicantId,
                    Number = leave.Number,
                    LeaveType = leave.LeaveType,
                    LeaveTypeLocalizedName = L["Enum:LeaveType." + leave.LeaveType.ToString()],
                    Reason = leave.Reason,
                    BeginTime = leave.BeginTime,
                    EndTime = endTime,
                    ExtendedTime = leave.EndTime,
                    Duration = (leave.EndTime - endTime).TotalHours,
                    DurationLocalizedName = (leave.EndTime - endTime).TotalHours > 1 ?
                            L["XhourXminute", ((int)(leave.EndTime - endTime).TotalHours).ToString("N0"), (leave.EndTime - endTime).Minutes.ToString()] :
                            L["Xminute", (leave.EndTime - endTime).TotalMinutes.ToString("N0")],
                    CreatorUserId = CurrentUser.Id
                }, true, true);
            }

            // Saves whether or not the approver branch ran, so the new end time is persisted in
            // either case.
            await CurrentUnitOfWork.SaveChangesAsync();

            return ObjectMapper.Map<Leave, LeaveDto>(leave);
        }

        /// <summary>
        /// Requires the edit permission. Closes the leave now, marks the student on campus, and
        /// defers the completed event and the point deductions until the unit of work completes.
        /// </summary>
        [Authorize(SchoolPermissions.Leaves.Edit)]
        public async Task ReportBackAfterLeaveAsync(Guid id)
        {
            var leave = (await _leaveRepository.GetAsync(id));
            if(leave == null)
            {
                throw new UserFriendlyException(L["CannotFindSpecifiedLeave"]);
            }
            leave.LeaveState = LeaveStatus.Returned;
            // ClosedTime is the moment of reporting back, which is the end of the actual leave
            // used below.
            leave.ClosedTime = Clock.Now;
            await _leaveRepository.UpdateAsync(leave);

            // The student is found through the applicant's user id. If none is found, the
            // exception rolls back the update above along with the rest of the unit of work.
            var studentQueryable = (await _studentRepository.GetQueryableAsync())
                .Where(s => s.AppUserId == leave.ApplicantId);

            var student = await AsyncExecuter.FirstOrDefaultAsync(studentQueryable);
            if(student == null)
            {
                throw new UserFriendlyException(L["CannotFindSpecifiedStudent"]);
            }

            // Read before the deferred callback and captured by it. A null result skips all point
            // deductions.
            var leaveState = await _studentManager.GetLeaveStateNotAvailableAsync(student.TenantId, student.Id, Clock.Now);

            // AppUserId has a value here because the student was matched on AppUserId equal to
            // ApplicantId.
            await _studentManager.UpdateStudentState(student.TenantId, student.AppUserId.Value, StudentStatus.OnCampus);

            // The callback runs only after the unit of work completes. It uses the captured leave,
            // student and leaveState, and it reads the clock again when it runs.
            CurrentUnitOfWork.OnCompleted(async () =>
            {
                // 如果还回时间比实际请假开始时间小，就设置为零
                var actualDuration = Clock.Now - leave.BeginTime;
                // A return before the leave's begin time would give a negative span. For example,
                // begin at 10:00 and return at 09:00 give -1 hour, which is clamped to zero.
                if (actualDuration.TotalMinutes <= 0)
                {
                    actualDuration = new TimeSpan(0);
                }

                // 发送学生返校事件
                await _distributedEventBus.PublishAsync(new LeaveCompletedEto
                {
                    TenantId = leave.TenantId,
                    ApplicantId = leave.ApplicantId,
                    LeaveId = leave.Id,
                    Number = leave.Number,
                    LeaveType = leave.LeaveType,
                    LeaveTypeLocalizedName = L["Enum:LeaveType." + leave.LeaveType.ToString()],
                    Reason = leave.Reason,
                    BeginTime = leave.BeginTime,
                    EndTime = leave.EndTime,
                    DueDuration = leave.Duration,
                    ActualDuration = actualDuration.TotalHours,
                    ActualDurationLocalizedName = actualDuration.TotalHours > 1 ?
                        L["XhourXminute", ((int)actualDuration.TotalHours).ToString("N0"), actualDuration.Minutes.ToString()] :
                        L["Xminute", actualDuration.TotalMinutes.ToString("N0")],
                    OperatorUserId = CurrentUser.Id,
                    CompletedTime = Clock.Now
                }, true, true);

                /*
                 * 更改请假积分数据，作为减分的依据
                 */

                if (leaveState != null)
                {
                    // Lateness is measured from the EndTime of the leave that the student manager
                    // returned. An early return gives a negative span.
                    var timeSpan = Clock.Now - leaveState.Leave.EndTime;

                    // Hours with two decimals. For example, 150 minutes late shows "2.50".
                    string overdueDuration = L["Xhour", timeSpan.TotalHours.ToString("N2")];


                    // 计算延迟返校应该扣除的积分
                    var actualLeaveDeductPoints = 0;
                    int overHours = 0;
                    // All three settings default to 0. A definition of 0 rounds down, and any
                    // other value rounds up.
                    var overdueLeaveOneHourDefinitionSetting = await _settingProvider.GetAsync<int>(SchoolSettings.RewardPoints.Leave.OverdueLeaveOneHourDefinition, 0);
                    var deductPointHoursSetting = await _settingProvider.GetAsync<int>(SchoolSettings.RewardPoints.Leave.OverdueLeaveDeductPoints_Hours, 0);
                    var deductPointsSetting = await _settingProvider.GetAsync<int>(SchoolSettings.RewardPoints.Leave.OverdueLeaveDeductPoints_Points, 0);

                    // Example with 2.5 hours late, 1 hour per step and 2 points per step: floor
                    // gives 2 hours and -4 points, while ceiling gives 3 hours and -6 points. With
                    // 2 hours per step, floor gives 2/2=1 and -2, while ceiling gives 3/2 rounded
                    // up to 2 and -4.
                    if (overdueLeaveOneHourDefinitionSetting == 0)
                    {
                        overHours = Convert.ToInt32(Math.Floor(timeSpan.TotalHours));
                        actualLeaveDeductPoints = -(Convert.ToInt32(Math.Floor((double)overHours / deductPointHoursSetting)) * deductPointsSetting);
                    }
                    else
                    {
                        overHours = Convert.ToInt32(Math.Ceiling(timeSpan.TotalHours));
                        actualLeaveDeductPoints = -(Convert.ToInt32(Math.Ceiling((double)overHours / deductPointHoursSetting)) * deductPointsSetting);
                    }

                    // Only negative results are recorded. An early return under floor yields a
                    // positive value and adds no entry. Students without a user id are skipped as
                    // well.
                    if (actualLeaveDeductPoints < 0)
                    {
                        if(student.AppUserId.HasValue)
                            await _rewardPointsManager.AddRewardPointsHistoryEntryAsync(student.TenantId, (Guid)student.AppUserId, actualLeaveDeductPoints, L["RewardPointsReducedByDelayedLeaveBack", leaveState.Leave.Number, overdueDuration, Math.Abs(actualLeaveDeductPoints)]);
                    }

                    // 计算【超过多少小时】扣除多少积分的设置
                    int additionalPoints = 0;
                    // A flat extra deduction applies when the whole hours late exceed the
                    // threshold. For example, a threshold of 4, 5 hours late and a setting of 3
                    // add -3. With the setting left at 0, the result is 0 and nothing is recorded.
                    var overHoursSetting = await _settingProvider.GetAsync<int>(SchoolSettings.RewardPoints.Leave.OverdueLeaveDeductPoints_OverHours, 0);
                    var additionalPointsSetting = await _settingProvider.GetAsync<int>(SchoolSettings.RewardPoints.Leave.OverdueLeaveDeductPoints_AdditionalPoints, 0);
                    if (overHours > overHoursSetting)
                    {
                        additionalPoints = -additionalPointsSetting;
                    }

                    // Recorded separately from the per-hour deduction, with its own message naming
                    // the threshold and the points.
                    if (additionalPoints < 0)
                    {
                        if (student.AppUserId.HasValue)
                            await _rewardPointsManager.AddRewardPointsHistoryEntryAsync(student.TenantId, (Guid)student.AppUserId, additionalPoints, L["RewardPointsAdditionalReducedByDelayedLeaveBack", leaveState.Leave.Number, overHoursSetting, Math.Abs(additionalPoints)]);
                    }
                }
            });
        }
    }
}
