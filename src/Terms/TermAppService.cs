/*
 * Handles term records with paging, lookups and create, read, update and delete. It reads through
 * a term repository that can join the linked measure unit. Listing counts with the same filters it
 * pages with and returns terms with their navigation data. A measure-unit lookup lets callers pick
 * a unit by name. Create stamps the current tenant, and update maps input onto the loaded entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
[Authorize("School.Terms")]
public class TermAppService : ApplicationService, ITermAppService
{
    private readonly ITermRepository _termRepository;
    /// <summary>
    /// A generic repository serves the measure-unit lookup through raw query access.
    /// </summary>
    private readonly IRepository<TermMeasureUnit, Guid> _termMeasureUnitRepository;
    
    public TermAppService(ITermRepository termRepository, IRepository<TermMeasureUnit, Guid> termMeasureUnitRepository)
    {
        _termRepository = termRepository;
        _termMeasureUnitRepository = termMeasureUnitRepository;
    }

    public virtual async Task<PagedResultDto<TermWithNavigationPropertiesDto>> GetListAsync(GetTermsInput input)
    {
        // The count has no sorting or paging, so TotalCount covers all filtered terms; the page
        // query also loads the linked measure unit.
        var totalCount = await _termRepository.GetCountAsync(input.FilterText, input.Name, input.DisplayName, input.Description, input.Code, input.PeriodMin, input.PeriodMax, input.TermType, input.DisplayOrderMin, input.DisplayOrderMax, input.TermMeasureUnitId);
        var items = await _termRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Name, input.DisplayName, input.Description, input.Code, input.PeriodMin, input.PeriodMax, input.TermType, input.DisplayOrderMin, input.DisplayOrderMax, input.TermMeasureUnitId, input.Sorting, input.MaxResultCount, input.SkipCount);
        return new PagedResultDto<TermWithNavigationPropertiesDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<TermWithNavigationProperties>, List<TermWithNavigationPropertiesDto>>(items)
        };
    }

    /// <summary>
    /// Returns the term together with its navigation data, unlike GetAsync, which maps only the
    /// entity.
    /// </summary>
    public virtual async Task<TermWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return ObjectMapper.Map<TermWithNavigationProperties, TermWithNavigationPropertiesDto>
            (await _termRepository.GetWithNavigationPropertiesAsync(id));
    }

    public virtual async Task<TermDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<Term, TermDto>(await _termRepository.GetAsync(id));
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid?>>> GetTermMeasureUnitLookupAsync(LookupRequestDto input)
    {
        // A blank or whitespace filter skips the condition. Otherwise units whose name contains
        // the filter match, so "ek" matches "Week", and null names are excluded.
        var query = (await _termMeasureUnitRepository.GetQueryableAsync())
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                x => x.Name != null &&
                     x.Name.Contains(input.Filter));

        // PageBy skips SkipCount rows and takes MaxResultCount before the query runs.
        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<TermMeasureUnit>();
        // The count runs on the unpaged filtered query, so it gives all matches; it runs
        // synchronously after the page is fetched.
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid?>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<TermMeasureUnit>, List<LookupDto<Guid?>>>(lookupData)
        };
    }

    [Authorize("School.Terms.Delete")]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _termRepository.DeleteAsync(id);
    }

    [Authorize("School.Terms.Create")]
    public virtual async Task<TermDto> CreateAsync(TermCreateDto input)
    {

        var term = ObjectMapper.Map<TermCreateDto, Term>(input);
        // The tenant comes from the current context, not from input.
        term.TenantId = CurrentTenant.Id;
        term = await _termRepository.InsertAsync(term, autoSave: true);
        return ObjectMapper.Map<Term, TermDto>(term);
    }

    [Authorize("School.Terms.Edit")]
    public virtual async Task<TermDto> UpdateAsync(Guid id, TermUpdateDto input)
    {

        var term = await _termRepository.GetAsync(id);
        // Mapping overwrites the loaded entity's fields before the update is saved.
        ObjectMapper.Map(input, term);
        term = await _termRepository.UpdateAsync(term);
        return ObjectMapper.Map<Term, TermDto>(term);
    }
}
