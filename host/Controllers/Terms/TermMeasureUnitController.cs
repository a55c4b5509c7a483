/*
 * Provides create, read, update and delete for term measure units under api/app/term-measure-units
 * by forwarding every action to ITermMeasureUnitAppService. Because the controller implements that
 * interface, each service method has a matching action here. Results and exceptions come back
 * through the service's task unchanged.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Terms;

namespace Zaltavan.School.Controllers.Terms
{
    [RemoteService]
    [Area("app")]
    [ControllerName("TermMeasureUnit")]
    [Route("api/app/term-measure-units")]
    public class TermMeasureUnitController : AbpController, ITermMeasureUnitAppService
    {
        protected ITermMeasureUnitAppService _termMeasureUnitAppService;

        public TermMeasureUnitController(ITermMeasureUnitAppService termMeasureUnitAppService)
        {
            _termMeasureUnitAppService = termMeasureUnitAppService;
        }

        /// <summary>
        /// GET on the bare path lists units from GetTermMeasureUnitsInput query values as a
        /// PagedResultDto; GET with an id segment is answered by GetAsync.
        /// </summary>
        [HttpGet]
        public virtual Task<PagedResultDto<TermMeasureUnitDto>> GetListAsync(GetTermMeasureUnitsInput input)
        {
            return _termMeasureUnitAppService.GetListAsync(input);
        }

        [HttpGet]
        [Route("{id}")]
        public virtual Task<TermMeasureUnitDto> GetAsync(Guid id)
        {
            return _termMeasureUnitAppService.GetAsync(id);
        }

        [HttpPost]
        public virtual Task<TermMeasureUnitDto> CreateAsync(TermMeasureUnitCreateDto input)
        {
            return _termMeasureUnitAppService.CreateAsync(input);
        }

        /// <summary>
        /// PUT sends the route id together with the TermMeasureUnitUpdateDto to UpdateAsync.
        /// </summary>
        [HttpPut]
        [Route("{id}")]
        public virtual Task<TermMeasureUnitDto> UpdateAsync(Guid id, TermMeasureUnitUpdateDto input)
        {
            return _termMeasureUnitAppService.UpdateAsync(id, input);
        }

        [HttpDelete]
        [Route("{id}")]
        public virtual Task DeleteAsync(Guid id)
        {
            return _termMeasureUnitAppService.DeleteAsync(id);
        }
    }
}
