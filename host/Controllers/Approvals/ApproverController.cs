/*
 * Exposes approvers under api/app/approvers as a thin pass-through to IApproversAppService. Each
 * action forwards its arguments and returns the service's task, adding no checks of its own.
 * Implementing the service interface ties the set of actions to it, so a method added to the
 * interface must get an action here. It also serves a paged app-user lookup of LookupDto<Guid>
 * items.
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
    [ControllerName("Approver")]
    [Route("api/app/approvers")]
    public class ApproverController : AbpController, IApproversAppService
    {
        protected IApproversAppService _approversAppService;

        public ApproverController(IApproversAppService approversAppService)
        {
            _approversAppService = approversAppService;
        }

        [HttpGet]
        public virtual Task<PagedResultDto<ApproverWithNavigationPropertiesDto>> GetListAsync(GetApproversInput input)
        {
            return _approversAppService.GetListAsync(input);
        }

        /// <summary>
        /// Returns the approver together with its navigation properties, while GetAsync on "{id}"
        /// returns the plain ApproverDto.
        /// </summary>
        [HttpGet]
        [Route("with-navigation-properties/{id}")]
        public virtual Task<ApproverWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            return _approversAppService.GetWithNavigationPropertiesAsync(id);
        }

        [HttpGet]
        [Route("{id}")]
        public virtual Task<ApproverDto> GetAsync(Guid id)
        {
            return _approversAppService.GetAsync(id);
        }

        /// <summary>
        /// Because "app-user-lookup" is a literal segment, routing picks this action over
        /// GetAsync's "{id}" for that path.
        /// </summary>
        [HttpGet]
        [Route("app-user-lookup")]
        public virtual Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input)
        {
            return _approversAppService.GetAppUserLookupAsync(input);
        }

        [HttpDelete]
        [Route("{id}")]
        public virtual Task DeleteAsync(Guid id)
        {
            return _approversAppService.DeleteAsync(id);
        }

        [HttpPost]
        public virtual Task<ApproverDto> CreateAsync(ApproverCreateDto input)
        {
            return _approversAppService.CreateAsync(input);
        }

        [HttpPut]
        [Route("{id}")]
        public virtual Task<ApproverDto> UpdateAsync(Guid id, ApproverUpdateDto input)
        {
            return _approversAppService.UpdateAsync(id, input);
        }
    }
}
