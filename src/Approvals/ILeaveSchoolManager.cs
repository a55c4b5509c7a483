/*
 * Domain helpers for leave-school records: a per-tenant serial number and a check of whether a
 * student already has one.
 */
using System;
using System.Threading.Tasks;

namespace Zaltavan.School.Approvals
{
    public interface ILeaveSchoolManager
    {
        Task<string> GetNewSerialNumberAsync(Guid? tenantId);

        Task<bool> IsExistingLeaveSchoolAsync(Guid? tenantId, Guid studentId);
    }
}
