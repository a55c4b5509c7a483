/*
 * Reads leave requests from the school database, each paired with its applicant's user row through
 * a left join. A shared query builder supplies the joined rows and a shared filter narrows them.
 * The filter offers text matches, enum matches and inclusive minimum and maximum bounds on the
 * begin, end and closed times and on the duration. The single, list and count methods all reuse
 * both helpers, so a count always matches the rows a paged list draws from. Lists default to
 * newest-created first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.Approvals;

namespace Zaltavan.School.EntityFrameworkCore.Approvals
{
    /// <summary>
    /// Builds joined and filtered reads for Leave on top of the generic repository that the base
    /// class provides.
    /// </summary>
    public class EfCoreLeaveRepository : EfCoreRepository<SchoolDbContext, Leave, Guid>, ILeaveRepository
    {
        public EfCoreLeaveRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }

        public virtual async Task<LeaveWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
        {
            // Finds the leave by its own id. If none exists, the null result is replaced by an
            // EntityNotFoundException for Leave and the id.
            return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.Leave.Id == id)
                ?? throw new EntityNotFoundException(typeof(Leave), id);
        }

        public virtual async Task<List<LeaveWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string number = null, LeaveType? leaveType = null,
            DateTime? beginTimeMin = null, DateTime? beginTimeMax = null, DateTime? endTimeMin = null, DateTime? endTimeMax = null,
            DateTime? closedTimeMin = null, DateTime? closedTimeMax = null, double? durationMin = null, double? durationMax = null, string reason = null,
            LeaveStatus? leaveState = null, ApprovalStatus? approvalState = null, Guid? applicantId = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
        {
            var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, number, leaveType, beginTimeMin, beginTimeMax, endTimeMin, endTimeMax,
                closedTimeMin, closedTimeMax, durationMin, durationMax, reason, leaveState, approvalState, applicantId);
            // Sort strings are resolved against the wrapper, so they take the form
            // "Leave.BeginTime" or "AppUser.Name desc". Without one, the newest-created leave
            // comes first.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Leave.CreationTime desc" : sorting);
            // For example, skipCount 40 with maxResultCount 20 yields the 41st to 60th leaves in
            // the chosen order.
            return await query.PageBy(skipCount, maxResultCount).ToListAsync();
        }

        public virtual async Task<long> GetCountAsync(string filterText = null, string number = null, LeaveType? leaveType = null,
            DateTime? beginTimeMin = null, DateTime? beginTimeMax = null, DateTime? endTimeMin = null, DateTime? endTimeMax = null,
            DateTime? closedTimeMin = null, DateTime? closedTimeMax = null, double? durationMin = null, double? durationMax = null, string reason = null,
            LeaveStatus? leaveState = null, ApprovalStatus? approvalState = null, Guid? applicantId = null)
        {
            // This passes the same fifteen criteria to the same filter as the list, then counts
            // without ordering or paging.
            return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, number, leaveType, beginTimeMin, beginTimeMax, endTimeMin, endTimeMax,
                closedTimeMin, closedTimeMax, durationMin, durationMax, reason, leaveState, approvalState, applicantId).LongCountAsync();
        }

        protected virtual async Task<IQueryable<LeaveWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
        {
            var dbContext = await GetDbContextAsync();
            // The join matches ApplicantId to the user's Id. DefaultIfEmpty keeps a leave whose
            // applicant has no user row, with AppUser null.
            return from leave in dbContext.Leaves
                   join user in dbContext.Users on leave.ApplicantId equals user.Id into users
                   from user in users.DefaultIfEmpty()
                   select new LeaveWithNavigationProperties { Leave = leave, AppUser = user };
        }

        protected virtual IQueryable<LeaveWithNavigationProperties> ApplyFilter(IQueryable<LeaveWithNavigationProperties> query, string filterText, string number, LeaveType? leaveType,
            DateTime? beginTimeMin, DateTime? beginTimeMax, DateTime? endTimeMin, DateTime? endTimeMax,
            DateTime? closedTimeMin, DateTime? closedTimeMax, double? durationMin, double? durationMax, string reason,
            LeaveStatus? leaveState, ApprovalStatus? approvalState, Guid? applicantId)
        {
            // All conditions combine with AND, and each is added only when its argument is
            // non-blank or has a value. The filterText condition matches Number or Reason. Each
            // bound is inclusive and checked on its own: durationMin 1 with durationMax 3 keeps
            // durations of 1, 2.5 and 3 but drops 3.5, and giving only durationMin leaves the
            // upper end open. A minimum above its maximum leaves no rows. approvalState is
            // compared with the leave's own ApprovalState column.
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Leave.Number.Contains(filterText) || e.Leave.Reason.Contains(filterText))
                .WhereIf(!string.IsNullOrWhiteSpace(number), e => e.Leave.Number.Contains(number))
                .WhereIf(leaveType.HasValue, e => e.Leave.LeaveType == leaveType)
                .WhereIf(beginTimeMin.HasValue, e => e.Leave.BeginTime >= beginTimeMin.Value)
                .WhereIf(beginTimeMax.HasValue, e => e.Leave.BeginTime <= beginTimeMax.Value)
                .WhereIf(endTimeMin.HasValue, e => e.Leave.EndTime >= endTimeMin.Value)
                .WhereIf(endTimeMax.HasValue, e => e.Leave.EndTime <= endTimeMax.Value)
                .WhereIf(closedTimeMin.HasValue, e => e.Leave.ClosedTime >= closedTimeMin.Value)
                .WhereIf(closedTimeMax.HasValue, e => e.Leave.ClosedTime <= closedTimeMax.Value)
                .WhereIf(durationMin.HasValue, e => e.Leave.Duration >= durationMin.Value)
                .WhereIf(durationMax.HasValue, e => e.Leave.Duration <= durationMax.Value)
                .WhereIf(!string.IsNullOrWhiteSpace(reason), e => e.Leave.Reason.Contains(reason))
                .WhereIf(leaveState.HasValue, e => e.Leave.LeaveState == leaveState)
                .WhereIf(approvalState.HasValue, e => e.Leave.ApprovalState == approvalState)
                .WhereIf(applicantId.HasValue, e => e.Leave.ApplicantId == applicantId);
        }
    }
}
