/*
 * Exposes classes under api/app/classes by forwarding each action to IClassesAppService and
 * returning its task. Besides list, read, create, update and delete, it offers a read with
 * navigation properties and a paged lookup of class categories.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Classes;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Controllers.Classes
{
    [RemoteService]
    [Area("app")]
    [ControllerName("Class")]
    [Route("api/app/classes")]
    public class ClassController : AbpController, IClassesAppService
    {
        /// <summary>
        /// Set once from the constructor, and protected so a subclass can reuse it.
        /// </summary>
        protected IClassesAppService _classesAppService;

        public ClassController(IClassesAppService classesAppService)
        {
            _classesAppService = classesAppService;
        }

        /// <summary>
        /// Each list item has the navigation-property form, unlike the plain ClassDto returned by
        /// GetAsync.
        /// </summary>
        [HttpGet]
        public virtual Task<PagedResultDto<ClassWithNavigationPropertiesDto>> GetListAsync(GetClassesInput input)
        {
            return _classesAppService.GetListAsync(input);
        }

        [HttpGet]
        [Route("with-navigation-properties/{id}")]
        public virtual Task<ClassWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            return _classesAppService.GetWithNavigationPropertiesAsync(id);
        }

        /// <summary>
        /// Declared before "{id}", but the order does not matter. The literal segment outranks the
        /// parameter, so class-category-lookup is never parsed as a Guid.
        /// </summary>
        [HttpGet]
        [Route("class-category-lookup")]
        public virtual Task<PagedResultDto<LookupDto<Guid>>> GetClassCategoryLookupAsync(LookupRequestDto input)
        {
            return _classesAppService.GetClassCategoryLookupAsync(input);
        }

        [HttpGet]
        [Route("{id}")]
        public virtual Task<ClassDto> GetAsync(Guid id)
        {
            return _classesAppService.GetAsync(id);
        }

        [HttpPost]
        public virtual Task<ClassDto> CreateAsync(ClassCreateDto input)
        {
            return _classesAppService.CreateAsync(input);
        }

        [HttpPut]
        [Route("{id}")]
        public virtual Task<ClassDto> UpdateAsync(Guid id, ClassUpdateDto input)
        {
            return _classesAppService.UpdateAsync(id, input);
        }

        [HttpDelete]
        [Route("{id}")]
        public virtual Task DeleteAsync(Guid id)
        {
            return _classesAppService.DeleteAsync(id);
        }
    }
}
