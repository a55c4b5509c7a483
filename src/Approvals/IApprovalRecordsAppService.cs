/*
 * Application contract for approval records: paged listing with the Approver attached, single
 * loads with or without it, an Approver lookup, and create, update and delete.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Approvals
{
    public interface IApprovalRecordsAppService : IApplicationService
    {
        Task<PagedResultDto<ApprovalRecordWithNavigationPropertiesDto>> GetListAsync(GetApprovalRecordsInput input);

        Task<ApprovalRecordWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);

        Task<ApprovalRecordDto> GetAsync(Guid id);

        /// <summary>
        /// Returns Approver rows as LookupDto&lt;Guid&gt; entries in a paged result.
        /// </summary>
        Task<PagedResultDto<LookupDto<Guid>>> GetApproverLookupAsync(LookupRequestDto input);

        Task DeleteAsync(Guid id);

        Task<ApprovalRecordDto> CreateAsync(ApprovalRecordCreateDto input);

        Task<ApprovalRecordDto> UpdateAsync(Guid id, ApprovalRecordUpdateDto input);
    }
}
