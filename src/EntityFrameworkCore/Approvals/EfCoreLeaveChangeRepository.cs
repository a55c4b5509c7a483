/*
 * Reads leave changes from the school database, each paired with its leave through a left join. A
 * shared query builder feeds the single, list and count methods, and a shared filter narrows its
 * rows. The free-text filter is the only one that reads the joined leave; the state, reason, time
 * and id filters read the change's own columns. Lists default to newest change first and page
 * after sorting, and the count skips both steps.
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
    /// Extends the generic LeaveChange repository with joined reads and filtered, paged search.
    /// </summary>
    public class EfCoreLeaveChangeRepository : EfCoreRepository<SchoolDbContext, LeaveChange, Guid>, ILeaveChangeRepository
    {
        public EfCoreLeaveChangeRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }

        public virtual async Task<LeaveChangeWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
        {
            // An unknown id produces an EntityNotFoundException for LeaveChange rather than a null
            // result.
            return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.LeaveChange.Id == id)
                ?? throw new EntityNotFoundException(typeof(LeaveChange), id);
        }

        public virtual async Task<List<LeaveChangeWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, LeaveStatus? leaveState = null,
            LeaveChangeReason? leaveChangeReason = null, DateTime? changeTimeMin = null, DateTime? changeTimeMax = null, Guid? leaveId = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
        {
            var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, leaveState, leaveChangeReason, changeTimeMin, changeTimeMax, leaveId);
            // The default "LeaveChange.ChangeTime desc" puts the most recent change first. A
            // caller's sort string is resolved against the wrapper, so it must also start with
            // LeaveChange. or Leave.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "LeaveChange.ChangeTime desc" : sorting);
            // Paging follows sorting, so with skipCount 0 and maxResultCount 5 the caller gets the
            // five latest changes under the default order.
            return await query.PageBy(skipCount, maxResultCount).ToListAsync();
        }

        public virtual async Task<long> GetCountAsync(string filterText = null, LeaveStatus? leaveState = null,
            LeaveChangeReason? leaveChangeReason = null, DateTime? changeTimeMin = null, DateTime? changeTimeMax = null, Guid? leaveId = null)
        {
            // This counts the filtered rows without sorting or paging, which gives the total for
            // the pager.
            return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, leaveState, leaveChangeReason, changeTimeMin, changeTimeMax, leaveId).LongCountAsync();
        }

        protected virtual async Task<IQueryable<LeaveChangeWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
        {
            var dbContext = await GetDbContextAsync();
            // The left join through DefaultIfEmpty keeps a change whose LeaveId matches no leave,
            // and its Leave is then null.
            return from leaveChange in dbContext.LeaveChanges
                   join leave in dbContext.Leaves on leaveChange.LeaveId equals leave.Id into leaves
                   from leave in leaves.DefaultIfEmpty()
                   select new LeaveChangeWithNavigationProperties { LeaveChange = leaveChange, Leave = leave };
        }

        // A change has no text of its own: the filter text matches the number of its leave.
        protected virtual IQueryable<LeaveChangeWithNavigationProperties> ApplyFilter(IQueryable<LeaveChangeWithNavigationProperties> query, string filterText, LeaveStatus? leaveState,
            LeaveChangeReason? leaveChangeReason, DateTime? changeTimeMin, DateTime? changeTimeMax, Guid? leaveId)
        {
            // The time bounds are inclusive at both ends. With changeTimeMin and changeTimeMax set
            // to the same instant, only changes stamped exactly at that instant remain, and a min
            // later than the max leaves none. leaveState and leaveChangeReason need exact matches,
            // and each condition is added only when its argument has a value.
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Leave.Number.Contains(filterText))
                .WhereIf(leaveState.HasValue, e => e.LeaveChange.LeaveState == leaveState)
                .WhereIf(leaveChangeReason.HasValue, e => e.LeaveChange.LeaveChangeReason == leaveChangeReason)
                .WhereIf(changeTimeMin.HasValue, e => e.LeaveChange.ChangeTime >= changeTimeMin.Value)
                .WhereIf(changeTimeMax.HasValue, e => e.LeaveChange.ChangeTime <= changeTimeMax.Value)
                .WhereIf(leaveId.HasValue, e => e.LeaveChange.LeaveId == leaveId);
        }
    }
}
