/*
 * Exposes rooms under api/app/rooms through IRoomsAppService. The actions cover paged listing, an
 * Excel export of the same filter, reads with and without building data, a building lookup, and
 * create, update and delete. The controller holds only the injected service and returns its tasks
 * as is.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Rooms;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Controllers.Rooms
{
    [RemoteService]
    [Area("app")]
    [ControllerName("Room")]
    [Route("api/app/rooms")]
    public class RoomController : AbpController, IRoomsAppService
    {
        /// <summary>
        /// All actions go through this single reference, which the constructor sets from dependency
        /// injection.
        /// </summary>
        protected IRoomsAppService _roomsAppService;

        public RoomController(IRoomsAppService roomsAppService)
        {
            _roomsAppService = roomsAppService;
        }

        [HttpGet]
        public virtual Task<PagedResultDto<RoomWithNavigationPropertiesDto>> GetListAsync(GetRoomsInput input)
        {
            return _roomsAppService.GetListAsync(input);
        }

        /// <summary>
        /// The export binds the same GetRoomsInput as GetListAsync. Its path is to-excel, unlike
        /// the as-excel-file path that referral settlements use, so clients must call each exactly.
        /// </summary>
        [HttpGet]
        [Route("to-excel")]
        public virtual Task<FileDto> GetListToExcelAsync(GetRoomsInput input)
        {
            return _roomsAppService.GetListToExcelAsync(input);
        }

        [HttpGet]
        [Route("with-navigation-properties/{id}")]
        public virtual Task<RoomWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            return _roomsAppService.GetWithNavigationPropertiesAsync(id);
        }

        [HttpGet]
        [Route("{id}")]
        public virtual Task<RoomDto> GetAsync(Guid id)
        {
            return _roomsAppService.GetAsync(id);
        }

        /// <summary>
        /// Building lookups return LookupDto&lt;Guid&gt; pairs. The literal path takes precedence
        /// over {id}.
        /// </summary>
        [HttpGet]
        [Route("building-lookup")]
        public virtual Task<PagedResultDto<LookupDto<Guid>>> GetBuildingLookupAsync(LookupRequestDto input)
        {
            return _roomsAppService.GetBuildingLookupAsync(input);
        }

        /// <summary>
        /// A plain Task means no record is returned.
        /// </summary>
        [HttpDelete]
        [Route("{id}")]
        public virtual Task DeleteAsync(Guid id)
        {
            return _roomsAppService.DeleteAsync(id);
        }

        [HttpPost]
        public virtual Task<RoomDto> CreateAsync(RoomCreateDto input)
        {
            return _roomsAppService.CreateAsync(input);
        }

        [HttpPut]
        [Route("{id}")]
        public virtual Task<RoomDto> UpdateAsync(Guid id, RoomUpdateDto input)
        {
            return _roomsAppService.UpdateAsync(id, input);
        }
    }
}
