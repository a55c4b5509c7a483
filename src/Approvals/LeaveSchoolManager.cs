/*
 * Domain service for leave-school records. It issues per-tenant daily serial numbers and tells
 * whether a student already has such a record. Both methods take the tenant id explicitly and
 * compare it against TenantId themselves.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Approvals
{
    public class LeaveSchoolManager : DomainService, ILeaveSchoolManager
    {
        protected ILeaveSchoolRepository _leaveSchoolRepository;

        public LeaveSchoolManager(ILeaveSchoolRepository leaveSchoolRepository)
        {
            _leaveSchoolRepository = leaveSchoolRepository;
        }

        // {yyyyMMdd}{4-digit daily sequence}; deleted records keep their numbers.
        public virtual async Task<string> GetNewSerialNumberAsync(Guid? tenantId)
        {
            // Because IgnoreQueryFilters lifts the tenant filter along with soft delete, the
            // explicit TenantId match is what keeps other tenants' numbers out of today's count.
            return await SerialNumberHelper.GetNextAsync((await _leaveSchoolRepository.GetQueryableAsync()).IgnoreQueryFilters()
                .Where(x => x.TenantId == tenantId).Select(x => x.Number), Clock.Now.ToString("yyyyMMdd"));
        }

        public virtual async Task<bool> IsExistingLeaveSchoolAsync(Guid? tenantId, Guid studentId)
        {
            // The default filters stay on here, so soft-deleted records are not found. Any
            // remaining record for the student counts, whatever its type or approval state.
            return await (await _leaveSchoolRepository.GetQueryableAsync()).AnyAsync(x => x.TenantId == tenantId && x.StudentId == studentId);
        }
    }
}
