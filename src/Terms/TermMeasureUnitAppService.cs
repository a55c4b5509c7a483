/*
 * Handles create, read, update and delete plus filtered paging for term measure units. The class
 * policy guards every method, and writes need their specific permissions. Listing pairs a filtered
 * count with a filtered, sorted page. Create sets the tenant from context and saves at once, and
 * update maps input onto the stored entity.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Application.Services;
using Volo.Abp.Caching;
using Volo.Abp.ObjectMapping;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Terms;

[RemoteService(IsEnabled = false)]
[Authorize("School.TermMeasureUnits")]
public class TermMeasureUnitAppService : ApplicationService, ITermMeasureUnitAppService
{
    private readonly ITermMeasureUnitRepository _termMeasureUnitRepository;

    public TermMeasureUnitAppService(ITermMeasureUnitRepository termMeasureUnitRepository)
    {
        _termMeasureUnitRepository = termMeasureUnitRepository;
    }

    public virtual async Task<PagedResultDto<TermMeasureUnitDto>> GetListAsync(GetTermMeasureUnitsInput input)
    {
        // Same filters as the page query but no sorting or paging, so 23 matches with a page size
        // of 10 give TotalCount 23.
        var totalCount = await _termMeasureUnitRepository.GetCountAsync(input.FilterText, input.Name, input.DisplayName, input.Description, input.DisplayOrderMin, input.DisplayOrderMax);
        var items = await _termMeasureUnitRepository.GetListAsync(input.FilterText, input.Name, input.DisplayName, input.Description, input.DisplayOrderMin, input.DisplayOrderMax, input.Sorting, input.MaxResultCount, input.SkipCount);

        return new PagedResultDto<TermMeasureUnitDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<TermMeasureUnit>, List<TermMeasureUnitDto>>(items)
        };
    }

    public virtual async Task<TermMeasureUnitDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<TermMeasureUnit, TermMeasureUnitDto>(await _termMeasureUnitRepository.GetAsync(id));
    }

    /// <summary>
    /// Deletion goes through the repository by id alone. No check for terms that reference the unit
    /// happens here.
    /// </summary>
    [Authorize("School.TermMeasureUnits.Delete")]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _termMeasureUnitRepository.DeleteAsync(id);
    }

    [Authorize("School.TermMeasureUnits.Create")]
    public virtual async Task<TermMeasureUnitDto> CreateAsync(TermMeasureUnitCreateDto input)
    {

        var termMeasureUnit = ObjectMapper.Map<TermMeasureUnitCreateDto, TermMeasureUnit>(input);
        // The tenant is assigned from the ambient context so the new unit belongs to the caller's
        // tenant, or to the host if there is none.
        termMeasureUnit.TenantId = CurrentTenant.Id;
        termMeasureUnit = await _termMeasureUnitRepository.InsertAsync(termMeasureUnit, autoSave: true);
        return ObjectMapper.Map<TermMeasureUnit, TermMeasureUnitDto>(termMeasureUnit);
    }

    [Authorize("School.TermMeasureUnits.Edit")]
    public virtual async Task<TermMeasureUnitDto> UpdateAsync(Guid id, TermMeasureUnitUpdateDto input)
    {

        var termMeasureUnit = await _termMeasureUnitRepository.GetAsync(id);
        // The entity is loaded first, so an unknown id throws before any mapping or update
        // happens.
        ObjectMapper.Map(input, termMeasureUnit);
        termMeasureUnit = await _termMeasureUnitRepository.UpdateAsync(termMeasureUnit);
        return ObjectMapper.Map<TermMeasureUnit, TermMeasureUnitDto>(termMeasureUnit);
    }
}
