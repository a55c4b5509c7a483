/*
 * Domain helpers for leaves: issuing a per-tenant serial number, checking whether an applicant has
 * an unfinished leave in a time span, and recording a LeaveChange.
 */
using System;
using System.Threading.Tasks;

namespace Zaltavan.School.Approvals
{
    public interface ILeaveManager
    {
        Task<string> GetNewSerialNumberAsync(Guid? tenantId);

        Task<bool> IsExistingNotCompletedLeaveAsync(Guid? tenantId, Guid applicantId, DateTime beginTime, DateTime endTime);

        /// <summary>
        /// operatorUserId is nullable, matching LeaveChange.OperatorUserId.
        /// </summary>
        Task CreateLeaveChangeAsync(Guid? tenantId, Guid leaveId, LeaveStatus leaveState, LeaveChangeReason leaveChangeReason, Guid? operatorUserId);
    }
}
