/*
 * Exposes approval records under api/app/approval-records. Each action passes its arguments
 * straight to IApprovalRecordsAppService and returns the service's task without awaiting it, so
 * any result or exception comes from the service. Besides create, read, update and delete, it
 * offers a list and a single read that include related entities, plus a paged lookup of approvers.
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
    [ControllerName("ApprovalRecord")]
    [Route("api/app/approval-records")]
    public class ApprovalRecordController : AbpController, IApprovalRecordsAppService
    {
        /// <summary>
        /// Set once in the constructor from dependency injection, and protected so a subclass can
        /// reach the same service.
        /// </summary>
        protected IApprovalRecordsAppService _approvalRecordsAppService;

        public ApprovalRecordController(IApprovalRecordsAppService approvalRecordsAppService)
        {
            _approvalRecordsAppService = approvalRecordsAppService;
        }

        [HttpGet]
        public virtual Task<PagedResultDto<ApprovalRecordWithNavigationPropertiesDto>> GetListAsync(GetApprovalRecordsInput input)
        {
            return _approvalRecordsAppService.GetListAsync(input);
        }

        /// <summary>
        /// The literal prefix keeps this route apart from "{id}", which returns a plain record by
        /// Guid.
        /// </summary>
        [HttpGet]
        [Route("with-navigation-properties/{id}")]
        public virtual Task<ApprovalRecordWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            return _approvalRecordsAppService.GetWithNavigationPropertiesAsync(id);
        }

        [HttpGet]
        [Route("{id}")]
        public virtual Task<ApprovalRecordDto> GetAsync(Guid id)
        {
            return _approvalRecordsAppService.GetAsync(id);
        }

        /// <summary>
        /// Literal segments win over the "{id}" parameter in routing, so GET approver-lookup is not
        /// treated as an id.
        /// </summary>
        [HttpGet]
        [Route("approver-lookup")]
        public virtual Task<PagedResultDto<LookupDto<Guid>>> GetApproverLookupAsync(LookupRequestDto input)
        {
            return _approvalRecordsAppService.GetApproverLookupAsync(input);
        }

        [HttpDelete]
        [Route("{id}")]
        public virtual Task DeleteAsync(Guid id)
        {
            return _approvalRecordsAppService.DeleteAsync(id);
        }

        [HttpPost]
        public virtual Task<ApprovalRecordDto> CreateAsync(ApprovalRecordCreateDto input)
        {
            return _approvalRecordsAppService.CreateAsync(input);
        }

        [HttpPut]
        [Route("{id}")]
        public virtual Task<ApprovalRecordDto> UpdateAsync(Guid id, ApprovalRecordUpdateDto input)
        {
            return _approvalRecordsAppService.UpdateAsync(id, input);
        }
    }
}
