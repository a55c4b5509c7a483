/*
 * Adds to the generic Approver repository: loads that pair an Approver with its IdentityUser, a
 * plain filtered list and a count; all three list and count queries take the same seven filters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Approvals
{
    public interface IApproverRepository : IRepository<Approver, Guid>
    {
        Task<ApproverWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

        /// <summary>
        /// The seven filter arguments come first, then sorting and paging; with defaults nothing is
        /// skipped and up to int.MaxValue rows come back.
        /// </summary>
        Task<List<ApproverWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, ApprovalType? approvalType = null,
            ApprovalStatus? approvalState = null, string approvalComment = null, string approvalRecord = null, Guid? approvalId = null, Guid? approverId = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

        Task<List<Approver>> GetListAsync(string filterText = null, ApprovalType? approvalType = null,
            ApprovalStatus? approvalState = null, string approvalComment = null, string approvalRecord = null, Guid? approvalId = null, Guid? approverId = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

        /// <summary>
        /// Takes the same filters without sorting or paging, giving the total behind a list page.
        /// </summary>
        Task<long> GetCountAsync(string filterText = null, ApprovalType? approvalType = null,
            ApprovalStatus? approvalState = null, string approvalComment = null, string approvalRecord = null, Guid? approvalId = null, Guid? approverId = null);
    }
}
