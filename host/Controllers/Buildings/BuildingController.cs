/*
 * Exposes buildings under api/app/buildings as create, read, update, delete and paged-list
 * actions. Each forwards its arguments to IBuildingsAppService and returns that task without
 * awaiting it. Because the controller implements the service interface, any change to an interface
 * signature must be mirrored here.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Buildings;

namespace Zaltavan.School.Controllers.Buildings
{
    [RemoteService]
    [Area("app")]
    [ControllerName("Building")]
    [Route("api/app/buildings")]
    public class BuildingController : AbpController, IBuildingsAppService
    {
        protected IBuildingsAppService _buildingsAppService;

        public BuildingController(IBuildingsAppService buildingsAppService)
        {
            _buildingsAppService = buildingsAppService;
        }

        [HttpGet]
        public virtual Task<PagedResultDto<BuildingDto>> GetListAsync(GetBuildingsInput input)
        {
            return _buildingsAppService.GetListAsync(input);
        }

        [HttpGet]
        [Route("{id}")]
        public virtual Task<BuildingDto> GetAsync(Guid id)
        {
            return _buildingsAppService.GetAsync(id);
        }

        /// <summary>
        /// With no route of its own, a POST to the base path lands here.
        /// </summary>
        [HttpPost]
        public virtual Task<BuildingDto> CreateAsync(BuildingCreateDto input)
        {
            return _buildingsAppService.CreateAsync(input);
        }

        [HttpPut]
        [Route("{id}")]
        public virtual Task<BuildingDto> UpdateAsync(Guid id, BuildingUpdateDto input)
        {
            return _buildingsAppService.UpdateAsync(id, input);
        }

        /// <summary>
        /// Returns a bare Task, so a successful delete carries no result value.
        /// </summary>
        [HttpDelete]
        [Route("{id}")]
        public virtual Task DeleteAsync(Guid id)
        {
            return _buildingsAppService.DeleteAsync(id);
        }
    }
}
