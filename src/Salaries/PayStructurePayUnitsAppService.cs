/*
 * Serves reads and writes for the records that attach a pay unit to a pay structure, each carrying
 * amounts, a factor, a display order and flags. It also offers two name lookups over pay units and
 * pay structures. Every call goes through the injected repositories, and ABP's ObjectMapper turns
 * entities into DTOs on the way out and DTOs into entities on the way in. The class-level
 * permission gates every method, and delete, create and edit each demand one more permission.
 * RemoteService is disabled, so ABP does not publish this class as an HTTP API by itself.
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
[Authorize(SchoolPermissions.PayStructurePayUnits.Default)]
public class PayStructurePayUnitsAppService : ApplicationService, IPayStructurePayUnitsAppService
{
    private readonly IPayStructurePayUnitRepository _payStructurePayUnitRepository;
    /// <summary>
    /// These generic repositories serve only the two lookup methods, which query pay units and pay
    /// structures directly.
    /// </summary>
    private readonly IRepository<PayUnit,Guid> _payUnitRepository;  
    private readonly IRepository<PayStructure,Guid> _payStructureRepository;  

    public PayStructurePayUnitsAppService(IPayStructurePayUnitRepository payStructurePayUnitRepository, IRepository<PayUnit, Guid> payUnitRepository, IRepository<PayStructure, Guid> payStructureRepository)
    {
        _payStructurePayUnitRepository = payStructurePayUnitRepository;
        _payUnitRepository = payUnitRepository;  
        _payStructureRepository = payStructureRepository;  
    }

    public virtual async Task<PagedResultDto<PayStructurePayUnitWithNavigationPropertiesDto>> GetListAsync(GetPayStructurePayUnitsInput input)
    {
        // The count and the page are two separate queries that get the same thirteen filter
        // values, and only the list call gets sorting and paging. A filter added to one call must
        // also be added to the other, or TotalCount will disagree with Items.
        var totalCount = await _payStructurePayUnitRepository.GetCountAsync(input.FilterText, input.PayStructureId, input.PayUnitId, input.BaseAmountMin, input.BaseAmountMax, input.FactorMin, input.FactorMax, input.IsAutomaticallyCalculateEnabled, input.DisplayOrderMin, input.DisplayOrderMax, input.IsDeduction, input.KeepDueSameAsActual, input.NotIncludedInTotal);
        var items = await _payStructurePayUnitRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.PayStructureId, input.PayUnitId, input.BaseAmountMin, input.BaseAmountMax, input.FactorMin, input.FactorMax, input.IsAutomaticallyCalculateEnabled, input.DisplayOrderMin, input.DisplayOrderMax, input.IsDeduction, input.KeepDueSameAsActual, input.NotIncludedInTotal, input.Sorting, input.MaxResultCount, input.SkipCount);

        return new PagedResultDto<PayStructurePayUnitWithNavigationPropertiesDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<PayStructurePayUnitWithNavigationProperties>, List<PayStructurePayUnitWithNavigationPropertiesDto>>(items)
        };
    }

    public virtual async Task<PayStructurePayUnitWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return ObjectMapper.Map<PayStructurePayUnitWithNavigationProperties, PayStructurePayUnitWithNavigationPropertiesDto>(await _payStructurePayUnitRepository.GetWithNavigationPropertiesAsync(id));
    }

    public virtual async Task<PayStructurePayUnitDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<PayStructurePayUnit, PayStructurePayUnitDto>(await _payStructurePayUnitRepository.GetAsync(id));
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetPayUnitLookupAsync(LookupRequestDto input)
    {
        // WhereIf adds the name filter only when Filter has non-blank text. For example, Filter
        // "tax" keeps rows whose Name contains "tax", while an empty or whitespace filter keeps
        // every row.
        var query = (await _payUnitRepository.GetQueryableAsync()).WhereIf(
                !string.IsNullOrWhiteSpace(input.Filter),
                x => x.Name != null && x.Name.Contains(input.Filter));

        // Only the requested page is loaded, so SkipCount 20 and MaxResultCount 10 yield rows 21
        // to 30. The Count on the next line runs on the unpaged filtered query, so TotalCount
        // reports every match.
        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<PayUnit>();
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<PayUnit>, List<LookupDto<Guid>>>(lookupData)
        };
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetPayStructureLookupAsync(LookupRequestDto input)
    {
        var query = (await _payStructureRepository.GetQueryableAsync()).WhereIf(
                !string.IsNullOrWhiteSpace(input.Filter),
                x => x.Name != null && x.Name.Contains(input.Filter));

        // This uses the same filter, paging and count pattern as the pay unit lookup, applied to
        // pay structures.
        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<PayStructure>();
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<PayStructure>, List<LookupDto<Guid>>>(lookupData)
        };
    }

    [Authorize(SchoolPermissions.PayStructurePayUnits.Delete)]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _payStructurePayUnitRepository.DeleteAsync(id);
    }

    [Authorize(SchoolPermissions.PayStructurePayUnits.Create)]
    public virtual async Task<PayStructurePayUnitDto> CreateAsync(PayStructurePayUnitCreateDto input)
    {

        var payStructurePayUnit = ObjectMapper.Map<PayStructurePayUnitCreateDto, PayStructurePayUnit>(input);
        // The tenant is assigned after mapping, so it always comes from the current context and
        // overrides whatever the mapper left there; on the host side it is null.
        payStructurePayUnit.TenantId = CurrentTenant.Id;

        // autoSave writes the row at once, so the entity mapped back, including its generated Id,
        // has already been saved.
        payStructurePayUnit = await _payStructurePayUnitRepository.InsertAsync(payStructurePayUnit, autoSave: true);
        return ObjectMapper.Map<PayStructurePayUnit, PayStructurePayUnitDto>(payStructurePayUnit);
    }

    [Authorize(SchoolPermissions.PayStructurePayUnits.Edit)]
    public virtual async Task<PayStructurePayUnitDto> UpdateAsync(Guid id, PayStructurePayUnitUpdateDto input)
    {

        // The update DTO is mapped onto the loaded entity in place, so members the mapping does
        // not touch, such as TenantId, keep their stored values.
        var payStructurePayUnit = await _payStructurePayUnitRepository.GetAsync(id);
        ObjectMapper.Map(input, payStructurePayUnit);
        payStructurePayUnit = await _payStructurePayUnitRepository.UpdateAsync(payStructurePayUnit);

        return ObjectMapper.Map<PayStructurePayUnit, PayStructurePayUnitDto>(payStructurePayUnit);
    }




}
