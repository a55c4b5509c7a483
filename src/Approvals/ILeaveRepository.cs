/*
 * Adds to the generic Leave repository: loads that pair a Leave with its navigation data, a
 * filtered list and a matching count. The filters cover number, type, ranges for begin, end and
 * closed time and for duration, reason, both states and the applicant.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Approvals
{
    public interface ILeaveRepository : IRepository<Leave, Guid>
    {
        Task<LeaveWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

        /// <summary>
        /// Fifteen filter arguments come before sorting and paging; pass them by name, since six
        /// DateTime? parameters sit in a row and a positional call can shift without a compile
        /// error.
        /// </summary>
        Task<List<LeaveWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string number = null, LeaveType? leaveType = null,
            DateTime? beginTimeMin = null, DateTime? beginTimeMax = null, DateTime? endTimeMin = null, DateTime? endTimeMax = null,
            DateTime? closedTimeMin = null, DateTime? closedTimeMax = null, double? durationMin = null, double? durationMax = null, string reason = null,
            LeaveStatus? leaveState = null, ApprovalStatus? approvalState = null, Guid? applicantId = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

        /// <summary>
        /// Takes the same fifteen filters without sorting or paging, giving the total behind a
        /// page.
        /// </summary>
        Task<long> GetCountAsync(string filterText = null, string number = null, LeaveType? leaveType = null,
            DateTime? beginTimeMin = null, DateTime? beginTimeMax = null, DateTime? endTimeMin = null, DateTime? endTimeMax = null,
            DateTime? closedTimeMin = null, DateTime? closedTimeMax = null, double? durationMin = null, double? durationMax = null, string reason = null,
            LeaveStatus? leaveState = null, ApprovalStatus? approvalState = null, Guid? applicantId = null);
    }
}
