using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Services;
using Zaltavan.School.Approvals;

namespace Zaltavan.School.Students
{
    public class StudentManager : DomainService
    {
        protected IStudentRepository _studentRepository;
        protected ILeaveRepository _leaveRepository;

        public StudentManager(IStudentRepository studentRepository, ILeaveRepository leaveRepository)
        {
            _studentRepository = studentRepository;
            _leaveRepository = leaveRepository;
        }

        // The leave that keeps the student away at the given time: begun by then and not yet returned (the latest
        // begun if several); null when the student is available.
        public virtual async Task<LeaveWithNavigationProperties> GetLeaveStateNotAvailableAsync(Guid? tenantId, Guid studentId, DateTime at)
        {
            var student = await _studentRepository.GetAsync(studentId);
            var leave = await (await _leaveRepository.GetQueryableAsync())
                .Where(x => x.TenantId == tenantId && x.ApplicantId == student.AppUserId && x.LeaveState < LeaveStatus.Returned && x.BeginTime <= at)
                .OrderByDescending(x => x.BeginTime)
                .FirstOrDefaultAsync();
            return leave == null ? null : new LeaveWithNavigationProperties { Leave = leave };
        }

        public virtual async Task UpdateStudentState(Guid? tenantId, Guid appUserId, StudentStatus state)
        {
            var student = await (await _studentRepository.GetQueryableAsync()).FirstAsync(x => x.TenantId == tenantId && x.AppUserId == appUserId);
            student.State = state;
            await _studentRepository.UpdateAsync(student);
        }
    }
}
