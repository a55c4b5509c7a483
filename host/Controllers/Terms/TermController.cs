/*
 * Serves terms under api/app/terms through ITermAppService. It offers list and detail reads that
 * carry navigation properties, a plain read, create, update, delete and a lookup of term measure
 * units. Each action hands its arguments to the service unchanged and returns its task.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Terms;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Controllers.Terms
{
    [RemoteService]
    [Area("app")]
    [ControllerName("Term")]
    [Route("api/app/terms")]
    public class TermController : AbpController, ITermAppService
    {
        protected ITermAppService _termAppService;

        public TermController(ITermAppService termAppService)
        {
            _termAppService = termAppService;
        }

        /// <summary>
        /// Unlike the simpler controllers, the list returns TermWithNavigationPropertiesDto items
        /// rather than plain TermDto.
        /// </summary>
        [HttpGet]
        public virtual Task<PagedResultDto<TermWithNavigationPropertiesDto>> GetListAsync(GetTermsInput input)
        {
            return _termAppService.GetListAsync(input);
        }

        [HttpGet]
        [Route("with-navigation-properties/{id}")]
        public virtual Task<TermWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            return _termAppService.GetWithNavigationPropertiesAsync(id);
        }

        /// <summary>
        /// Items here are LookupDto&lt;Guid?&gt;, not LookupDto&lt;Guid&gt; as in the other
        /// lookups, so an entry can carry a null id that clients must handle.
        /// </summary>
        [HttpGet]
        [Route("term-measure-unit-lookup")]
        public virtual Task<PagedResultDto<LookupDto<Guid?>>> GetTermMeasureUnitLookupAsync(LookupRequestDto input)
        {
            return _termAppService.GetTermMeasureUnitLookupAsync(input);
        }

        [HttpGet]
        [Route("{id}")]
        public virtual Task<TermDto> GetAsync(Guid id)
        {
            return _termAppService.GetAsync(id);
        }

        [HttpPost]
        public virtual Task<TermDto> CreateAsync(TermCreateDto input)
        {
            return _termAppService.CreateAsync(input);
        }

        [HttpPut]
        [Route("{id}")]
        public virtual Task<TermDto> UpdateAsync(Guid id, TermUpdateDto input)
        {
            return _termAppService.UpdateAsync(id, input);
        }

        [HttpDelete]
        [Route("{id}")]
        public virtual Task DeleteAsync(Guid id)
        {
            return _termAppService.DeleteAsync(id);
        }
    }
}
