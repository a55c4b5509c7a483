/*
 * Exposes create, read, list, update and delete of class categories to the application layer, and
 * each call goes straight to the class category repository, with entities and DTOs converted by
 * the object mapper. Reading needs the class-level permission, while delete, create and edit each
 * also need their own permission. The injected repository is the only shared state, so the calls
 * can come in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Classes;

/// <summary>
/// Disabling RemoteService keeps ABP from exposing these methods as an HTTP API controller on its
/// own.
/// </summary>
[RemoteService(IsEnabled = false)]
[Authorize("School.ClassCategories")]
public class ClassCategoriesAppService : ApplicationService, IClassCategoriesAppService
{
    private readonly IClassCategoryRepository _classCategoryRepository;

    public ClassCategoriesAppService(IClassCategoryRepository classCategoryRepository)
    {
        _classCategoryRepository = classCategoryRepository;
    }

    public virtual async Task<PagedResultDto<ClassCategoryDto>> GetListAsync(GetClassCategoriesInput input)
    {
        // The count and the page come from two separate queries with the same filters, and the
        // count ignores paging: 45 matches with SkipCount 20 and MaxResultCount 10 give 10 Items
        // but a TotalCount of 45.
        var totalCount = await _classCategoryRepository.GetCountAsync(input.FilterText, input.Name, input.DisplayName,
            input.Description, input.DisplayOrderMin, input.DisplayOrderMax);
        var items = await _classCategoryRepository.GetListAsync(input.FilterText, input.Name, input.DisplayName,
            input.Description, input.DisplayOrderMin, input.DisplayOrderMax, input.Sorting, input.MaxResultCount,
            input.SkipCount);

        return new PagedResultDto<ClassCategoryDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<ClassCategory>, List<ClassCategoryDto>>(items)
        };
    }

    public virtual async Task<ClassCategoryDto> GetAsync(Guid id)
    {
        return
            ObjectMapper.Map<ClassCategory, ClassCategoryDto>(await _classCategoryRepository.GetAsync(id));
    }

    [Authorize("School.ClassCategories.Delete")]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _classCategoryRepository.DeleteAsync(id);
    }

    [Authorize("School.ClassCategories.Create")]
    public virtual async Task<ClassCategoryDto> CreateAsync(ClassCategoryCreateDto input)
    {
        var classCategory = ObjectMapper.Map<ClassCategoryCreateDto, ClassCategory>(input);
        // The tenant is set from the current context after mapping, so the input cannot choose it,
        // and it is null when no tenant is active.
        classCategory.TenantId = CurrentTenant.Id;

        classCategory = await _classCategoryRepository.InsertAsync(classCategory, autoSave: true);
        return ObjectMapper.Map<ClassCategory, ClassCategoryDto>(classCategory);
    }

    [Authorize("School.ClassCategories.Edit")]
    public virtual async Task<ClassCategoryDto> UpdateAsync(Guid id, ClassCategoryUpdateDto input)
    {
        var classCategory = await _classCategoryRepository.GetAsync(id);
        // Copies the update DTO onto the loaded entity in place, so fields the mapping does not
        // cover keep their stored values.
        ObjectMapper.Map(input, classCategory);

        classCategory = await _classCategoryRepository.UpdateAsync(classCategory);
        return ObjectMapper.Map<ClassCategory, ClassCategoryDto>(classCategory);
    }
}
