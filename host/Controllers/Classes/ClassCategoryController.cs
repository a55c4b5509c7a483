/*
 * Exposes class categories under api/app/class-categories with list, read, create, update and
 * delete actions. Each forwards its arguments to IClassCategoriesAppService and returns the
 * service's task unchanged. Implementing that interface keeps the set of actions in step with it.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Classes;

namespace Zaltavan.School.Controllers.Classes
{
    [RemoteService]
    [Area("app")]
    [ControllerName("ClassCategory")]
    [Route("api/app/class-categories")]
    public class ClassCategoryController : AbpController, IClassCategoriesAppService
    {
        protected IClassCategoriesAppService _classCategoriesAppService;

        public ClassCategoryController(IClassCategoriesAppService classCategoriesAppService)
        {
            _classCategoriesAppService = classCategoriesAppService;
        }

        /// <summary>
        /// GET on the base path returns a page of items with a total count in PagedResultDto. The
        /// filter and paging fields come from GetClassCategoriesInput.
        /// </summary>
        [HttpGet]
        public virtual Task<PagedResultDto<ClassCategoryDto>> GetListAsync(GetClassCategoriesInput input)
        {
            return _classCategoriesAppService.GetListAsync(input);
        }

        [HttpGet]
        [Route("{id}")]
        public virtual Task<ClassCategoryDto> GetAsync(Guid id)
        {
            return _classCategoriesAppService.GetAsync(id);
        }

        [HttpPost]
        public virtual Task<ClassCategoryDto> CreateAsync(ClassCategoryCreateDto input)
        {
            return _classCategoriesAppService.CreateAsync(input);
        }

        [HttpPut]
        [Route("{id}")]
        public virtual Task<ClassCategoryDto> UpdateAsync(Guid id, ClassCategoryUpdateDto input)
        {
            return _classCategoriesAppService.UpdateAsync(id, input);
        }

        /// <summary>
        /// Returns a bare Task, so the caller gets no DTO back.
        /// </summary>
        [HttpDelete]
        [Route("{id}")]
        public virtual Task DeleteAsync(Guid id)
        {
            return _classCategoriesAppService.DeleteAsync(id);
        }
    }
}
