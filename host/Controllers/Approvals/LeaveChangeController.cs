/*
 * Exposes leave changes under api/app/leave-changes, forwarding each call to
 * ILeaveChangesAppService and returning its task directly, so any checks and errors come from that
 * service. Reads return either the plain LeaveChangeDto or a form that carries its navigation
 * properties. A paged lookup over leaves returns LookupDto<Guid> items.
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
    [ControllerName("LeaveChange")]
    [Route("api/app/leave-changes")]
    public class LeaveChangeController : AbpController, ILeaveChangesAppService
    {
        /// <summary>
        /// Assigned once by the constructor and read by every action.
        /// </summary>
        protected ILeaveChangesAppService _leaveChangesAppService;

        public LeaveChangeController(ILeaveChangesAppService leaveChangesAppService)
        {
            _leaveChangesAppService = leaveChangesAppService;
        }

        [HttpGet]
        public virtual Task<PagedResultDto<LeaveChangeWithNavigationPropertiesDto>> GetListAsync(GetLeaveChangesInput input)
        {
            return _leaveChangesAppService.GetListAsync(input);
        }

        [HttpGet]
        [Route("with-navigation-properties/{id}")]
        public virtual Task<LeaveChangeWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            return _leaveChangesAppService.GetWithNavigationPropertiesAsync(id);
        }

        [HttpGet]
        [Route("{id}")]
        public virtual Task<LeaveChangeDto> GetAsync(Guid id)
        {
            return _leaveChangesAppService.GetAsync(id);
        }

        /// <summary>
        /// The literal "leave-lookup" segment outranks the "{id}" template, so this path never
        /// reaches GetAsync.
        /// </summary>
        [HttpGet]
        [Route("leave-lookup")]
        public virtual Task<PagedResultDto<LookupDto<Guid>>> GetLeaveLookupAsync(LookupRequestDto input)
        {
            return _leaveChangesAppService.GetLeaveLookupAsync(input);
        }

        [HttpDelete]
        [Route("{id}")]
        public virtual Task DeleteAsync(Guid id)
        {
            return _leaveChangesAppService.DeleteAsync(id);
        }

        [HttpPost]
        public virtual Task<LeaveChangeDto> CreateAsync(LeaveChangeCreateDto input)
        {
            return _leaveChangesAppService.CreateAsync(input);
        }

        /// <summary>
        /// The id is taken from the route segment, and the update DTO holds the new values.
        /// </summary>
        [HttpPut]
        [Route("{id}")]
        public virtual Task<LeaveChangeDto> UpdateAsync(Guid id, LeaveChangeUpdateDto input)
        {
            return _leaveChangesAppService.UpdateAsync(id, input);
        }
    }
}
