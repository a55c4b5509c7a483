/*
 * Exposes bunks under api/app/bunks, forwarding each action to IBunksAppService and returning its
 * task. Reads come in two shapes: the plain BunkDto on "{id}" and a form with navigation
 * properties under its own prefix. Two paged lookups return LookupDto<Guid> items for rooms and
 * for app users.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Bunks;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Controllers.Bunks
{
    [RemoteService]
    [Area("app")]
    [ControllerName("Bunk")]
    [Route("api/app/bunks")]
    public class BunkController : AbpController, IBunksAppService
    {
        /// <summary>
        /// Protected and set only in the constructor, and no action replaces it.
        /// </summary>
        protected IBunksAppService _bunksAppService;

        public BunkController(IBunksAppService bunksAppService)
        {
            _bunksAppService = bunksAppService;
        }

        [HttpGet]
        public virtual Task<PagedResultDto<BunkWithNavigationPropertiesDto>> GetListAsync(GetBunksInput input)
        {
            return _bunksAppService.GetListAsync(input);
        }

        [HttpGet]
        [Route("with-navigation-properties/{id}")]
        public virtual Task<BunkWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            return _bunksAppService.GetWithNavigationPropertiesAsync(id);
        }

        [HttpGet]
        [Route("{id}")]
        public virtual Task<BunkDto> GetAsync(Guid id)
        {
            return _bunksAppService.GetAsync(id);
        }

        /// <summary>
        /// "room-lookup" and "app-user-lookup" are literal segments, so routing prefers them over
        /// "{id}" and they never reach GetAsync.
        /// </summary>
        [HttpGet]
        [Route("room-lookup")]
        public virtual Task<PagedResultDto<LookupDto<Guid>>> GetRoomLookupAsync(LookupRequestDto input)
        {
            return _bunksAppService.GetRoomLookupAsync(input);
        }

        [HttpGet]
        [Route("app-user-lookup")]
        public virtual Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input)
        {
            return _bunksAppService.GetAppUserLookupAsync(input);
        }

        [HttpDelete]
        [Route("{id}")]
        public virtual Task DeleteAsync(Guid id)
        {
            return _bunksAppService.DeleteAsync(id);
        }

        [HttpPost]
        public virtual Task<BunkDto> CreateAsync(BunkCreateDto input)
        {
            return _bunksAppService.CreateAsync(input);
        }

        /// <summary>
        /// The id in the route names the bunk and the DTO holds the new values. Nothing is merged
        /// or checked here before the service receives them.
        /// </summary>
        [HttpPut]
        [Route("{id}")]
        public virtual Task<BunkDto> UpdateAsync(Guid id, BunkUpdateDto input)
        {
            return _bunksAppService.UpdateAsync(id, input);
        }
    }
}
