using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Services;
using Zaltavan.Core;

namespace Zaltavan.School.Approvals
{
    public class LeaveManager : DomainService, ILeaveManager
    {
        protected ILeaveRepository _leaveRepository;
        protected ILeaveChangeRepository _leaveChangeRepository;

        public LeaveManager(ILeaveRepository leaveRepository, ILeaveChangeRepository leaveChangeRepository)
        {
            _leaveRepository = leaveRepository;
            _leaveChangeRepository = leaveChangeRepository;
        }

        // {yyyyMMdd}{4-digit daily sequence}, the shape bulk leaves are numbered in; deleted leaves keep their numbers.
        public virtual async Task<string> GetNewSerialNumberAsync(Guid? tenantId)
        {
            var prefix = Clock.Now.ToString("yyyyMMdd");
            var numbers = await (await _leaveRepository.GetQueryableAsync()).IgnoreQueryFilters()
                .Where(x => x.TenantId == tenantId && x.Number.StartsWith(prefix))
                .Select(x => x.Number).ToListAsync();
            var last = numbers.Select(x => int.TryParse(x.Substring(prefix.Length), out var sequence) ? sequence : 0).DefaultIfEmpty().Max();
            return prefix + CommonHelper.FillZero(last + 1, 4);
        }

        // An open leave (not yet returned) of the applicant whose period overlaps the given one.
        public virtual async Task<bool> IsExistingNotCompletedLeaveAsync(Guid? tenantId, Guid applicantId, DateTime beginTime, DateTime endTime)
        {
            return await (await _leaveRepository.GetQueryableAsync())
                .AnyAsync(x => x.TenantId == tenantId && x.ApplicantId == applicantId && x.LeaveState < LeaveStatus.Returned
                    && x.BeginTime < endTime && x.EndTime > beginTime);
        }

        public virtual async Task CreateLeaveChangeAsync(Guid? tenantId, Guid leaveId, LeaveStatus leaveState, LeaveChangeReason leaveChangeReason, Guid? operatorUserId)
        {
            await _leaveChangeRepository.InsertAsync(new LeaveChange
            {
                Id = GuidGenerator.Create(),
                TenantId = tenantId,
                LeaveId = leaveId,
                LeaveState = leaveState,
                LeaveChangeReason = leaveChangeReason,
                ChangeTime = Clock.Now,
                OperatorUserId = operatorUserId
            });
        }
    }
}
