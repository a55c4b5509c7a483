/*
 * Manages pay unit categories through one custom repository and ObjectMapper, with a filtered
 * paged list, single reads, and create, update and delete. Unlike the pay unit services, it has no
 * navigation properties or lookups, so the list returns plain category DTOs.
 */
using System;
using System.Collections.Generic;

using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;
using Volo.Abp.Domain.Repositories;

using Zaltavan.School.Permissions;
using Zaltavan.School.Schools;
using Microsoft.Extensions.Localization;
using Zaltavan.School.Localization;

namespace Zaltavan.School.Salaries;

[RemoteService(IsEnabled = false)]
[Authorize(SchoolPermissions.PayUnitCategories.Default)]
public class PayUnitCategoryAppService : ApplicationService, IPayUnitCategoryAppService
{
    private readonly IPayUnitCategoryRepository _payUnitCategoryRepository;

    public PayUnitCategoryAppService(IPayUnitCategoryRepository payUnitCategoryRepository)
    {
        _payUnitCategoryRepository = payUnitCategoryRepository;
    }

    public virtual async Task<PagedResultDto<PayUnitCategoryDto>> GetListAsync(GetPayUnitCategoriesInput input)
    {
        // Count and list take the same filters, including a DisplayOrderMin to DisplayOrderMax
        // range. Only the list call receives Sorting, MaxResultCount and SkipCount, so TotalCount
        // is the full match count across all pages.
        var totalCount = await _payUnitCategoryRepository.GetCountAsync(input.FilterText, input.Name, input.DisplayName, input.Description, input.DisplayOrderMin, input.DisplayOrderMax);
        var items = await _payUnitCategoryRepository.GetListAsync(input.FilterText, input.Name, input.DisplayName, input.Description, input.DisplayOrderMin, input.DisplayOrderMax, input.Sorting, input.MaxResultCount, input.SkipCount);

        return new PagedResultDto<PayUnitCategoryDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<PayUnitCategory>, List<PayUnitCategoryDto>>(items)
        };
    }

    public virtual async Task<PayUnitCategoryDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<PayUnitCategory, PayUnitCategoryDto>(await _payUnitCategoryRepository.GetAsync(id));
    }

    /// <summary>
    /// Deleting requires the Delete permission in addition to the class-level Default permission.
    /// </summary>
    [Authorize(SchoolPermissions.PayUnitCategories.Delete)]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _payUnitCategoryRepository.DeleteAsync(id);
    }

    [Authorize(SchoolPermissions.PayUnitCategories.Create)]
    public virtual async Task<PayUnitCategoryDto> CreateAsync(PayUnitCategoryCreateDto input)
    {

        var payUnitCategory = ObjectMapper.Map<PayUnitCategoryCreateDto, PayUnitCategory>(input);
        // The tenant comes from the current context after mapping, so a call made on the host side
        // stores a null tenant.
        payUnitCategory.TenantId = CurrentTenant.Id;

        // autoSave persists the row immediately, so the returned DTO reflects the saved entity.
        payUnitCategory = await _payUnitCategoryRepository.InsertAsync(payUnitCategory, autoSave: true);
        return ObjectMapper.Map<PayUnitCategory, PayUnitCategoryDto>(payUnitCategory);
    }

    [Authorize(SchoolPermissions.PayUnitCategories.Edit)]
    public virtual async Task<PayUnitCategoryDto> UpdateAsync(Guid id, PayUnitCategoryUpdateDto input)
    {

        // The update DTO is mapped onto the loaded entity before UpdateAsync, so the repository
        // receives the existing, changed entity rather than a new one.
        var payUnitCategory = await _payUnitCategoryRepository.GetAsync(id);
        ObjectMapper.Map(input, payUnitCategory);
        payUnitCategory = await _payUnitCategoryRepository.UpdateAsync(payUnitCategory);

        return ObjectMapper.Map<PayUnitCategory, PayUnitCategoryDto>(payUnitCategory);
    }




}
