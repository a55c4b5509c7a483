/*
 * Domain service for leaves. It issues per-tenant daily serial numbers, checks whether an
 * applicant already has an open leave overlapping a requested period, and records LeaveChange
 * history rows. Every method takes the tenant id as an argument and filters on it, instead of
 * depending on the ambient tenant. Times come from the ABP Clock and new ids from GuidGenerator,
 * both inherited from DomainService.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Services;
using Zaltavan.School.Shared;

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
            // IgnoreQueryFilters drops the multi-tenancy filter as well as soft delete, which is
            // why the tenant is matched by hand here. Without this Where, numbers from other
            // tenants would feed into today's sequence.
            return await SerialNumberHelper.GetNextAsync((await _leaveRepository.GetQueryableAsync()).IgnoreQueryFilters()
                .Where(x => x.TenantId == tenantId).Select(x => x.Number), Clock.Now.ToString("yyyyMMdd"));
        }

        // An open leave (not yet returned) of the applicant whose period overlaps the given one.
        public virtual async Task<bool> IsExistingNotCompletedLeaveAsync(Guid? tenantId, Guid applicantId, DateTime beginTime, DateTime endTime)
        {
            // The comparisons are strict, so periods that only touch do not clash. For example, an
            // existing leave from 08:00 to 12:00 and a request from 12:00 to 16:00 give BeginTime
            // < 16:00 true but EndTime > 12:00 false, so there is no match. Only NotLeave, Leaved
            // and Overdue pass the test against Returned.
            return await (await _leaveRepository.GetQueryableAsync())
                .AnyAsync(x => x.TenantId == tenantId && x.ApplicantId == applicantId && x.LeaveState < LeaveStatus.Returned
                    && x.BeginTime < endTime && x.EndTime > beginTime);
        }

        public virtual async Task CreateLeaveChangeAsync(Guid? tenantId, Guid leaveId, LeaveStatus leaveState, LeaveChangeReason leaveChangeReason, Guid? operatorUserId)
        {
            // InsertAsync is called without autoSave, so the row joins the current unit of work
            // and is written when that unit completes. ChangeTime is stamped with the clock at the
            // moment of the call.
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
