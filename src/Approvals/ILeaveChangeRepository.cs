/*
 * Adds to the generic LeaveChange repository: loads that pair each change with its Leave, plus a
 * count that takes the same filters as the list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Approvals
{
    public interface ILeaveChangeRepository : IRepository<LeaveChange, Guid>
    {
        Task<LeaveChangeWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

        /// <summary>
        /// The filters come first, then sorting and paging; with defaults nothing is skipped and up
        /// to int.MaxValue rows come back.
        /// </summary>
        Task<List<LeaveChangeWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, LeaveStatus? leaveState = null,
            LeaveChangeReason? leaveChangeReason = null, DateTime? changeTimeMin = null, DateTime? changeTimeMax = null, Guid? leaveId = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

        /// <summary>
        /// Takes the same six filters without sorting or paging, giving the total behind a page.
        /// </summary>
        Task<long> GetCountAsync(string filterText = null, LeaveStatus? leaveState = null,
            LeaveChangeReason? leaveChangeReason = null, DateTime? changeTimeMin = null, DateTime? changeTimeMax = null, Guid? leaveId = null);
    }
}
