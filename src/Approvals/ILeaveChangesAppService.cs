/*
 * Application contract for leave changes: paged listing with the Leave attached, single loads with
 * or without it, a Leave lookup, and create, update and delete.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Approvals
{
    public interface ILeaveChangesAppService : IApplicationService
    {
        Task<PagedResultDto<LeaveChangeWithNavigationPropertiesDto>> GetListAsync(GetLeaveChangesInput input);

        Task<LeaveChangeWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);

        Task<LeaveChangeDto> GetAsync(Guid id);

        /// <summary>
        /// Returns leaves as LookupDto&lt;Guid&gt; entries in a paged result.
        /// </summary>
        Task<PagedResultDto<LookupDto<Guid>>> GetLeaveLookupAsync(LookupRequestDto input);

        Task DeleteAsync(Guid id);

        Task<LeaveChangeDto> CreateAsync(LeaveChangeCreateDto input);

        Task<LeaveChangeDto> UpdateAsync(Guid id, LeaveChangeUpdateDto input);
    }
}
