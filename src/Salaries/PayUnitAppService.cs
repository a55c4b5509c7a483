/*
 * Manages pay units, each linked to a pay unit category, with a filtered paged list that includes
 * navigation properties, single reads, a category lookup, and create, update and delete. Data
 * moves between DTOs and entities through ObjectMapper. The custom pay unit repository handles
 * filtered queries, and a generic category repository is used only for the lookup. The class-level
 * permission covers all calls, and each write adds its own permission.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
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
[Authorize(SchoolPermissions.PayUnits.Default)]
public class PayUnitAppService : ApplicationService, IPayUnitAppService
{
    private readonly IPayUnitRepository _payUnitRepository;
    private readonly IRepository<PayUnitCategory,Guid> _payUnitCategoryRepository;  

    public PayUnitAppService(IPayUnitRepository payUnitRepository, IRepository<PayUnitCategory, Guid> payUnitCategoryRepository)
    {
        _payUnitRepository = payUnitRepository;
        _payUnitCategoryRepository = payUnitCategoryRepository;  
    }

    public virtual async Task<PagedResultDto<PayUnitWithNavigationPropertiesDto>> GetListAsync(GetPayUnitsInput input)
    {
        // Count and page share the same six filters, and only the list call receives Sorting,
        // MaxResultCount and SkipCount. Keep both argument lists matched so that TotalCount stays
        // consistent with Items.
        var totalCount = await _payUnitRepository.GetCountAsync(input.FilterText, input.Name, input.Alias, input.DisplayName, input.PayUnitType, input.PayUnitCategoryId);
        var items = await _payUnitRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Name, input.Alias, input.DisplayName, input.PayUnitType, input.PayUnitCategoryId, input.Sorting, input.MaxResultCount, input.SkipCount);

        return new PagedResultDto<PayUnitWithNavigationPropertiesDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<PayUnitWithNavigationProperties>, List<PayUnitWithNavigationPropertiesDto>>(items)
        };
    }

    public virtual async Task<PayUnitWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return ObjectMapper.Map<PayUnitWithNavigationProperties, PayUnitWithNavigationPropertiesDto>(await _payUnitRepository.GetWithNavigationPropertiesAsync(id));
    }

    public virtual async Task<PayUnitDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<PayUnit, PayUnitDto>(await _payUnitRepository.GetAsync(id));
    }

    /// <summary>
    /// Items in this lookup carry a nullable Guid id, unlike the plain Guid ids in the pay
    /// structure link lookups.
    /// </summary>
    public virtual async Task<PagedResultDto<LookupDto<Guid?>>> GetPayUnitCategoryLookupAsync(LookupRequestDto input)
    {
        // The name substring filter applies only when Filter is non-blank. The page is fetched
        // with PageBy, and the total comes from the unpaged filtered query, so TotalCount can
        // exceed the number of items returned.
        var query = (await _payUnitCategoryRepository.GetQueryableAsync()).WhereIf(
                !string.IsNullOrWhiteSpace(input.Filter),
                x => x.Name != null && x.Name.Contains(input.Filter));

        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<PayUnitCategory>();
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid?>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<PayUnitCategory>, List<LookupDto<Guid?>>>(lookupData)
        };
    }

    [Authorize(SchoolPermissions.PayUnits.Delete)]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _payUnitRepository.DeleteAsync(id);
    }

    [Authorize(SchoolPermissions.PayUnits.Create)]
    public virtual async Task<PayUnitDto> CreateAsync(PayUnitCreateDto input)
    {

        var payUnit = ObjectMapper.Map<PayUnitCreateDto, PayUnit>(input);
        // The tenant is taken from the current context after mapping, overriding any value the
        // mapper produced.
        payUnit.TenantId = CurrentTenant.Id;

        // autoSave persists the row immediately, so the returned DTO reflects the saved entity
        // with its Id.
        payUnit = await _payUnitRepository.InsertAsync(payUnit, autoSave: true);
        return ObjectMapper.Map<PayUnit, PayUnitDto>(payUnit);
    }

    [Authorize(SchoolPermissions.PayUnits.Edit)]
    public virtual async Task<PayUnitDto> UpdateAsync(Guid id, PayUnitUpdateDto input)
    {

        // The entity is changed in place on the loaded instance, and unlike CreateAsync this call
        // does not pass autoSave.
        var payUnit = await _payUnitRepository.GetAsync(id);
        ObjectMapper.Map(input, payUnit);
        payUnit = await _payUnitRepository.UpdateAsync(payUnit);

        return ObjectMapper.Map<PayUnit, PayUnitDto>(payUnit);
    }




}
