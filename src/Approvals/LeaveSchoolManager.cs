using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Services;
using Zaltavan.Core;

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
            var prefix = Clock.Now.ToString("yyyyMMdd");
            var numbers = await (await _leaveSchoolRepository.GetQueryableAsync()).IgnoreQueryFilters()
                .Where(x => x.TenantId == tenantId && x.Number.StartsWith(prefix))
                .Select(x => x.Number).ToListAsync();
            var last = numbers.Select(x => int.TryParse(x.Substring(prefix.Length), out var sequence) ? sequence : 0).DefaultIfEmpty().Max();
            return prefix + CommonHelper.FillZero(last + 1, 4);
        }

        public virtual async Task<bool> IsExistingLeaveSchoolAsync(Guid? tenantId, Guid studentId)
        {
            return await (await _leaveSchoolRepository.GetQueryableAsync()).AnyAsync(x => x.TenantId == tenantId && x.StudentId == studentId);
        }
    }
}
