/*
 * Exposes age records over HTTP under api/app/ages by passing each action, unchanged, to the
 * injected IAgesAppService and returning its task. The controller implements the same interface as
 * the service, so the compiler requires an action for each service method, and any member added to
 * the interface must also be added here. Besides single deletes, it offers a bulk delete by a list
 * of ids and a delete of everything matching the list filter.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Ages;

namespace Zaltavan.School.Controllers.Ages
{
    [RemoteService]
    [Area("app")]
    [ControllerName("Age")]
    [Route("api/app/ages")]
    public class AgeController : AbpController, IAgesAppService
    {
        protected IAgesAppService _agesAppService;

        public AgeController(IAgesAppService agesAppService)
        {
            _agesAppService = agesAppService;
        }

        [HttpGet]
        public virtual Task<PagedResultDto<AgeDto>> GetListAsync(GetAgesInput input)
        {
            return _agesAppService.GetListAsync(input);
        }

        [HttpGet]
        [Route("{id}")]
        public virtual Task<AgeDto> GetAsync(Guid id)
        {
            return _agesAppService.GetAsync(id);
        }

        [HttpPost]
        public virtual Task<AgeDto> CreateAsync(AgeCreateDto input)
        {
            return _agesAppService.CreateAsync(input);
        }

        [HttpPut]
        [Route("{id}")]
        public virtual Task<AgeDto> UpdateAsync(Guid id, AgeUpdateDto input)
        {
            return _agesAppService.UpdateAsync(id, input);
        }

        [HttpDelete]
        [Route("{id}")]
        public virtual Task DeleteAsync(Guid id)
        {
            return _agesAppService.DeleteAsync(id);
        }

        /// <summary>
        /// An empty route binds this action to DELETE on the base path, so the ids come from the
        /// request rather than from a path segment.
        /// </summary>
        [HttpDelete]
        [Route("")]
        public virtual Task DeleteByIdsAsync(List<Guid> ageIds)
        {
            return _agesAppService.DeleteByIdsAsync(ageIds);
        }

        /// <summary>
        /// "all" is a literal segment, so routing prefers it over "{id}", and a DELETE to
        /// api/app/ages/all reaches this action rather than DeleteAsync.
        /// </summary>
        [HttpDelete]
        [Route("all")]
        public virtual Task DeleteAllAsync(GetAgesInput input)
        {
            return _agesAppService.DeleteAllAsync(input);
        }
    }
}
