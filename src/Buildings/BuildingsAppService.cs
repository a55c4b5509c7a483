/*
 * Serves building records through the repository, mapping entities to DTOs with the object mapper
 * in both directions. The class-level attribute requires the default Buildings permission for
 * every method, and delete, create and edit each also require their own permission.
 * RemoteService(IsEnabled = false) keeps ABP from exposing the class as an HTTP API on its own.
 * Create stamps the current tenant before inserting, and update loads the stored entity, overlays
 * the input and saves it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Zaltavan.School.Permissions;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Application.Services;

namespace Zaltavan.School.Buildings
{
    [RemoteService(IsEnabled = false)]
    [Authorize(SchoolPermissions.Buildings.Default)]
    public class BuildingsAppService : ApplicationService, IBuildingsAppService
    {
        private readonly IBuildingRepository _buildingRepository;

        public BuildingsAppService(IBuildingRepository buildingRepository)
        {
            _buildingRepository = buildingRepository;
        }

        public virtual async Task<PagedResultDto<BuildingDto>> GetListAsync(GetBuildingsInput input)
        {
            // The count uses the same filters but no sorting or paging, so TotalCount covers every
            // match while Items holds one page: 45 matches with SkipCount 20 and MaxResultCount 10
            // give TotalCount 45 and the 21st to 30th items.
            var totalCount = await _buildingRepository.GetCountAsync(input.FilterText, input.Name, input.Description, input.StoreyMin, input.StoreyMax, input.Location, input.State, input.UsageType, input.OUId);
            var items = await _buildingRepository.GetListAsync(input.FilterText, input.Name, input.Description, input.StoreyMin, input.StoreyMax, input.Location, input.State, input.UsageType, input.OUId, input.Sorting, input.MaxResultCount, input.SkipCount);

            return new PagedResultDto<BuildingDto>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Building>, List<BuildingDto>>(items)
            };
        }

        public virtual async Task<BuildingDto> GetAsync(Guid id)
        {
            return ObjectMapper.Map<Building, BuildingDto>(await _buildingRepository.GetAsync(id));
        }

        [Authorize(SchoolPermissions.Buildings.Delete)]
        public virtual async Task DeleteAsync(Guid id)
        {
            await _buildingRepository.DeleteAsync(id);
        }

        [Authorize(SchoolPermissions.Buildings.Create)]
        public virtual async Task<BuildingDto> CreateAsync(BuildingCreateDto input)
        {
            var building = ObjectMapper.Map<BuildingCreateDto, Building>(input);

            // The tenant comes from the current context after mapping and replaces whatever
            // mapping put there; it is null outside a tenant.
            building.TenantId = CurrentTenant.Id;
            // autoSave writes to the database at once, so the returned entity carries persisted
            // values before it is mapped back.
            building = await _buildingRepository.InsertAsync(building,autoSave:true);
            return ObjectMapper.Map<Building, BuildingDto>(building);
        }

        [Authorize(SchoolPermissions.Buildings.Edit)]
        public virtual async Task<BuildingDto> UpdateAsync(Guid id, BuildingUpdateDto input)
        {
            // ABP's GetAsync throws an entity-not-found exception for an unknown id, so a missing
            // building never reaches the mapping.
            var building = await _buildingRepository.GetAsync(id);
            // Maps onto the loaded entity in place, so entity properties the DTO does not map keep
            // their stored values.
            ObjectMapper.Map(input, building);
            building = await _buildingRepository.UpdateAsync(building,autoSave:true);
            return ObjectMapper.Map<Building, BuildingDto>(building);
        }
    }
}
