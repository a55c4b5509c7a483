/*
 * Exposes leaves under api/app/leaves, forwarding each action to ILeavesAppService and returning
 * its task unchanged. Beyond the standard list, read, create, update and delete, it routes four
 * extra operations. These are reading a student's active leave, bulk creation that returns a
 * count, extending a leave, and reporting back after a leave. The controller adds no logic, so the
 * meaning and rules of these operations live in the service.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Approvals;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Controllers.Approvals
{
    [RemoteService]
    [Area("app")]
    [ControllerName("Leave")]
    [Route("api/app/leaves")]
    public class LeaveController : AbpController, ILeavesAppService
    {
        protected ILeavesAppService _leavesAppService;

        public LeaveController(ILeavesAppService leavesAppService)
        {
            _leavesAppService = leavesAppService;
        }

        [HttpGet]
        public virtual Task<PagedResultDto<LeaveWithNavigationPropertiesDto>> GetListAsync(GetLeavesInput input)
        {
            return _leavesAppService.GetListAsync(input);
        }

        [HttpGet]
        [Route("with-navigation-properties/{id}")]
        public virtual Task<LeaveWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            return _leavesAppService.GetWithNavigationPropertiesAsync(id);
        }

        [HttpGet]
        [Route("{id}")]
        public virtual Task<LeaveDto> GetAsync(Guid id)
        {
            return _leavesAppService.GetAsync(id);
        }

        [HttpGet]
        [Route("app-user-lookup")]
        public virtual Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input)
        {
            return _leavesAppService.GetAppUserLookupAsync(input);
        }

        [HttpDelete]
        [Route("{id}")]
        public virtual Task DeleteAsync(Guid id)
        {
            return _leavesAppService.DeleteAsync(id);
        }

        [HttpPost]
        public virtual Task<LeaveDto> CreateAsync(LeaveCreateDto input)
        {
            return _leavesAppService.CreateAsync(input);
        }

        [HttpPut]
        [Route("{id}")]
        public virtual Task<LeaveDto> UpdateAsync(Guid id, LeaveUpdateDto input)
        {
            return _leavesAppService.UpdateAsync(id, input);
        }

        /// <summary>
        /// The student's id is in the path, which differs from the leave's own id used by "{id}".
        /// The student-active-leave prefix keeps the two routes apart.
        /// </summary>
        [HttpGet]
        [Route("student-active-leave/{studentId}")]
        public virtual Task<LeaveDto> GetStudentActiveLeaveAsync(Guid studentId)
        {
            return _leavesAppService.GetStudentActiveLeaveAsync(studentId);
        }

        /// <summary>
        /// Returns an int from the service rather than DTOs. A POST to bulk-create comes here,
        /// while a POST to the base path goes to CreateAsync.
        /// </summary>
        [HttpPost]
        [Route("bulk-create")]
        public virtual Task<int> BulkCreateAsync(LeaveBulkCreateDto input)
        {
            return _leavesAppService.BulkCreateAsync(input);
        }

        /// <summary>
        /// Takes the same LeaveUpdateDto as UpdateAsync but under POST on extend/{id}, so extending
        /// and plain updates reach different service methods.
        /// </summary>
        [HttpPost]
        [Route("extend/{id}")]
        public virtual Task<LeaveDto> ExtendAsync(Guid id, LeaveUpdateDto input)
        {
            return _leavesAppService.ExtendAsync(id, input);
        }

        [HttpPost]
        [Route("report-back-after-leave/{id}")]
        public virtual Task ReportBackAfterLeaveAsync(Guid id)
        {
            return _leavesAppService.ReportBackAfterLeaveAsync(id);
        }
    }
}
