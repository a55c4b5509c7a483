/*
 * Application contract for rooms: paged listing with buildings, an Excel export, single fetches, a
 * building lookup, and create, update and delete.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Rooms
{
    public interface IRoomsAppService : IApplicationService
    {
        Task<PagedResultDto<RoomWithNavigationPropertiesDto>> GetListAsync(GetRoomsInput input);
        /// <summary>
        /// Takes the same filter type as GetListAsync, so an export can match what the list shows.
        /// </summary>
        Task<FileDto> GetListToExcelAsync(GetRoomsInput input);
        Task<RoomWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
        Task<RoomDto> GetAsync(Guid id);
        Task<PagedResultDto<LookupDto<Guid>>> GetBuildingLookupAsync(LookupRequestDto input);
        Task DeleteAsync(Guid id);
        Task<RoomDto> CreateAsync(RoomCreateDto input);
        Task<RoomDto> UpdateAsync(Guid id, RoomUpdateDto input);
    }
}
