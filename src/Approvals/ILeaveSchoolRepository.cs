/*
 * Adds to the generic LeaveSchool repository: loads that pair a record with its navigation data, a
 * filtered list and a matching count over ten filters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Approvals
{
    public interface ILeaveSchoolRepository : IRepository<LeaveSchool, Guid>
    {
        Task<LeaveSchoolWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

        /// <summary>
        /// Three string filters follow approvalState in a row; name the arguments so they cannot be
        /// swapped unnoticed.
        /// </summary>
        Task<List<LeaveSchoolWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string number = null,
            LeaveSchoolType? leaveSchoolType = null, DateTime? checkoutTimeMin = null, DateTime? checkoutTimeMax = null, ApprovalStatus? approvalState = null,
            string reason = null, string remark = null, string checkCode = null, Guid? studentId = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

        /// <summary>
        /// Takes the same ten filters without sorting or paging, giving the total behind a page.
        /// </summary>
        Task<long> GetCountAsync(string filterText = null, string number = null,
            LeaveSchoolType? leaveSchoolType = null, DateTime? checkoutTimeMin = null, DateTime? checkoutTimeMax = null, ApprovalStatus? approvalState = null,
            string reason = null, string remark = null, string checkCode = null, Guid? studentId = null);
    }
}
