/*
 * Exposes one read under api/app/tags that returns the EntityTypeTagDto list ITagAppService gives
 * for an entity type string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Tags;

namespace Zaltavan.School.Controllers.Tags
{
    [RemoteService]
    [Area("app")]
    [ControllerName("Tag")]
    [Route("api/app/tags")]
    public class TagController : AbpController, ITagAppService
    {
        protected ITagAppService _tagAppService;

        public TagController(ITagAppService tagAppService)
        {
            _tagAppService = tagAppService;
        }

        /// <summary>
        /// entityType is bound from the query string; if the parameter is absent, it reaches the
        /// service as null.
        /// </summary>
        [HttpGet]
        [Route("all-entity-type-tags")]
        public virtual Task<List<EntityTypeTagDto>> GetAllEntityTypeTagsAsync(string entityType)
        {
            return _tagAppService.GetAllEntityTypeTagsAsync(entityType);
        }
    }
}
