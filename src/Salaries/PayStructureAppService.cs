/*
 * Manages pay structures: filtered paged lists with a computed total pay amount per structure,
 * single reads, and create, update, delete and copy. Copying duplicates a structure together with
 * all of its pay structure pay units under new ids. The copied names come from a localized
 * template, and all new rows are written in one final save.
 */
using Microsoft.AspNetCore.Authorization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Validation;
using Zaltavan.School.Permissions;
using Zaltavan.School.Localization;
using Zaltavan.School.Salaries;
namespace Zaltavan.School.Salaries;

[RemoteService(IsEnabled = false)]
[Authorize(SchoolPermissions.PayStructures.Default)]
public class PayStructureAppService : ApplicationService, IPayStructureAppService
{
    private readonly IPayStructureRepository _payStructureRepository;
    private readonly IPayStructurePayUnitRepository _payStructurePayUnitRepository;
    private readonly IPayStructureManager _payStructureManager;

    public PayStructureAppService(
        IPayStructureRepository payStructureRepository, 
        IPayStructurePayUnitRepository payStructurePayUnitRepository, 
        IPayStructureManager payStructureManager)
    {
        _payStructureRepository = payStructureRepository;
        _payStructurePayUnitRepository = payStructurePayUnitRepository;
        _payStructureManager = payStructureManager;
        // Sets the resource that the L[...] lookups in CopyAsync resolve against.
        LocalizationResource = typeof(SchoolResource);
    }

    public virtual async Task<PagedResultDto<PayStructureDto>> GetListAsync(GetPayStructuresInput input)
    {
        // The total pay amount is computed and not stored, so a sort on it is swapped for a sort
        // by Name. For example, "totalPayAmount desc" becomes "Name desc". A null Sorting stays
        // null.
        input.Sorting = input.Sorting?.Replace("totalPayAmount", nameof(PayStructure.Name));

        var totalCount = await _payStructureRepository.GetCountAsync(
            input.FilterText,
            input.Name,
            input.DisplayName,
            input.Alias,
            input.Description,
            input.DisplayOrderMin,
            input.DisplayOrderMax);
        
        var items = await _payStructureRepository.GetListAsync(
            input.FilterText,
            input.Name,
            input.DisplayName,
            input.Alias,
            input.Description,
            input.DisplayOrderMin,
            input.DisplayOrderMax,
            input.Sorting,
            input.MaxResultCount,
            input.SkipCount);
        
        var dtos = ObjectMapper.Map<List<PayStructure>, List<PayStructureDto>>(items);
        
        // Each structure on the page gets its total from one manager call in turn, so a page of 10
        // costs 10 extra awaits.
        foreach (var dto in dtos)
        {
            dto.TotalPayAmount = await _payStructureManager.GetTotalPayAmount(CurrentTenant.Id, dto.Id);
        }
        
        return new PagedResultDto<PayStructureDto>
        {
            TotalCount = totalCount,
            Items = dtos
        };
    }

    public virtual async Task<PayStructureDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<PayStructure, PayStructureDto>(await _payStructureRepository.GetAsync(id));
    }

    [Authorize(SchoolPermissions.PayStructures.Delete)]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _payStructureRepository.DeleteAsync(id);
    }

    [Authorize(SchoolPermissions.PayStructures.Create)]
    public virtual async Task<PayStructureDto> CreateAsync(PayStructureCreateDto input)
    {
        var payStructure = ObjectMapper.Map<PayStructureCreateDto, PayStructure>(input);
        // The tenant comes from the current context, not from the input.
        payStructure.TenantId = CurrentTenant.Id;
        payStructure = await _payStructureRepository.InsertAsync(payStructure);
        return ObjectMapper.Map<PayStructure, PayStructureDto>(payStructure);
    }

    [Authorize(SchoolPermissions.PayStructures.Edit)]
    public virtual async Task<PayStructureDto> UpdateAsync(Guid id, PayStructureUpdateDto input)
    {
        var payStructure = await _payStructureRepository.GetAsync(id);
        ObjectMapper.Map(input, payStructure);
        payStructure = await _payStructureRepository.UpdateAsync(payStructure);
        return ObjectMapper.Map<PayStructure, PayStructureDto>(payStructure);
    }

    [Authorize(SchoolPermissions.PayStructures.Create)]
    public async Task CopyAsync(Guid id)
    {
        // Throws if the source structure does not exist, before anything is inserted.
        var payStructure = await _payStructureRepository.GetAsync(id);
        // Each text field is run through the "PayStructureCopyName" localized template with the
        // source value as its argument. Empty DisplayName, Alias and Description stay empty
        // instead of being templated. DisplayOrder is the source's value plus 1.
        var newPayStructure = new PayStructure(GuidGenerator.Create(),
            L["PayStructureCopyName", payStructure.Name],
            !string.IsNullOrEmpty(payStructure.DisplayName) ? L["PayStructureCopyName", payStructure.DisplayName] : string.Empty,
            !string.IsNullOrEmpty(payStructure.Alias) ? L["PayStructureCopyName", payStructure.Alias] : string.Empty,
            !string.IsNullOrEmpty(payStructure.Description) ? L["PayStructureCopyName", payStructure.Description] : string.Empty,
            payStructure.DisplayOrder+1)
        {
            TenantId = payStructure.TenantId
        };
        await _payStructureRepository.InsertAsync(newPayStructure);
        
        // Loads every pay unit row of the source structure by its id.
        var payStructurePayUnits = await AsyncExecuter.ToListAsync((await _payStructurePayUnitRepository.GetQueryableAsync()).Where((pspu) => pspu.PayStructureId == id));

        // A fresh collection replaces whatever the new entity held, so only the copies below are
        // attached.
        newPayStructure.PayStructurePayUnits = new Collection<PayStructurePayUnit>();
        if (payStructurePayUnits.Count > 0)
        {
            foreach (var payStructurePayUnit in payStructurePayUnits)
            {
                // Each copy gets a new id and points at the new structure. It keeps the pay unit,
                // amounts, flags, display order and tenant of the source row.
                var newPsPayUnit = new PayStructurePayUnit(GuidGenerator.Create(),
                    newPayStructure.Id,
                    payStructurePayUnit.PayUnitId,
                    payStructurePayUnit.BaseAmount,
                    payStructurePayUnit.Factor,
                    payStructurePayUnit.IsAutomaticallyCalculateEnabled,
                    payStructurePayUnit.DisplayOrder,
                    payStructurePayUnit.IsDeduction,
                    payStructurePayUnit.KeepDueSameAsActual,
                    payStructurePayUnit.NotIncludedInTotal
                )
                {
                    TenantId = payStructurePayUnit.TenantId
                };
                newPayStructure.PayStructurePayUnits.Add(newPsPayUnit);
            }
        }
        // The copied units are added only through the navigation collection, and this save writes
        // them together with the new structure.
        await CurrentUnitOfWork.SaveChangesAsync();
    }
}
