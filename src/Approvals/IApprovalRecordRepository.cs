/*
 * Adds to the generic ApprovalRecord repository: single and list loads that pair each record with
 * its Approver, a plain list, and a count, all sharing one set of filters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Approvals
{
    public interface IApprovalRecordRepository : IRepository<ApprovalRecord, Guid>
    {
        Task<ApprovalRecordWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

        /// <summary>
        /// With default arguments nothing is skipped and the page size is int.MaxValue, so paging
        /// is effectively off.
        /// </summary>
        Task<List<ApprovalRecordWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string record = null, string comment = null,
            Guid? approvalId = null, Guid? approverId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

        Task<List<ApprovalRecord>> GetListAsync(string filterText = null, string record = null, string comment = null,
            Guid? approvalId = null, Guid? approverId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

        /// <summary>
        /// Takes the list filters without sorting or paging, so a page and its total can both come
        /// from one input.
        /// </summary>
        Task<long> GetCountAsync(string filterText = null, string record = null, string comment = null, Guid? approvalId = null, Guid? approverId = null);
    }
}
