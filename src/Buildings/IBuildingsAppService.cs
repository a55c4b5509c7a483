/*
 * Application service contract for buildings: paged listing, single read, create, update and
 * delete.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zaltavan.School.Buildings
{
    public interface IBuildingsAppService : IApplicationService
    {
        Task<PagedResultDto<BuildingDto>> GetListAsync(GetBuildingsInput input);
        Task<BuildingDto> GetAsync(Guid id);
        Task DeleteAsync(Guid id);
        Task<BuildingDto> CreateAsync(BuildingCreateDto input);
        /// <summary>
        /// The update takes the id separately from the input DTO.
        /// </summary>
        Task<BuildingDto> UpdateAsync(Guid id, BuildingUpdateDto input);
    }
}
