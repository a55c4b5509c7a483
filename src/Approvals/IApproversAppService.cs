/*
 * Application contract for Approver rows: paged listing with the user attached, single loads with
 * or without it, a user lookup, and create, update and delete, where the writes return
 * ApproverDto.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Approvals
{
    public interface IApproversAppService : IApplicationService
    {
        Task<PagedResultDto<ApproverWithNavigationPropertiesDto>> GetListAsync(GetApproversInput input);

        Task<ApproverWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);

        Task<ApproverDto> GetAsync(Guid id);

        /// <summary>
        /// Returns users as LookupDto&lt;Guid&gt; entries in a paged result.
        /// </summary>
        Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input);

        Task DeleteAsync(Guid id);

        Task<ApproverDto> CreateAsync(ApproverCreateDto input);

        Task<ApproverDto> UpdateAsync(Guid id, ApproverUpdateDto input);
    }
}
