/*
 * Declares the bunk application service. It offers paged listing and single reads that bundle each
 * bunk with its related records, and a plain read by id. It also has room and app-user lookups for
 * pickers, plus create, update and delete.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Bunks
{
    public interface IBunksAppService : IApplicationService
    {
        /// <summary>
        /// Each bunk in the page comes bundled with its related records. Paging, sorting and
        /// filters come from GetBunksInput.
        /// </summary>
        Task<PagedResultDto<BunkWithNavigationPropertiesDto>> GetListAsync(GetBunksInput input);
        Task<BunkWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
        Task<BunkDto> GetAsync(Guid id);
        Task<PagedResultDto<LookupDto<Guid>>> GetRoomLookupAsync(LookupRequestDto input);
        Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input);
        Task DeleteAsync(Guid id);
        Task<BunkDto> CreateAsync(BunkCreateDto input);
        Task<BunkDto> UpdateAsync(Guid id, BunkUpdateDto input);
    }
}
