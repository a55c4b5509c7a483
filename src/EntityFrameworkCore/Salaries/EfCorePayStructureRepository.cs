/*
 * Lists and counts pay structures straight from their own table, with no joins. Both methods run
 * the same ApplyFilter; the list method then sorts and pages, while the count method counts
 * everything that passed the filter. The count is therefore the total behind the pages the list
 * can return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.Salaries;

namespace Zaltavan.School.EntityFrameworkCore.Salaries;

public class EfCorePayStructureRepository : EfCoreRepository<SchoolDbContext, PayStructure, Guid>, IPayStructureRepository
{
    public EfCorePayStructureRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<List<PayStructure>> GetListAsync(string filterText = null, string name = null, string displayName = null, string alias = null, string description = null,
        int? displayOrderMin = null, int? displayOrderMax = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
    {
        // GetQueryableAsync yields the plain entity set, so a sort string names PayStructure
        // properties directly with no prefix, for example "Name desc". A blank value sorts by
        // ascending DisplayOrder.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, displayName, alias, description, displayOrderMin, displayOrderMax);
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? nameof(PayStructure.DisplayOrder) : sorting);
        // PageBy applies skipCount and then maxResultCount. The defaults return every filtered
        // row.
        return await query.PageBy(skipCount, maxResultCount).ToListAsync();
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string name = null, string displayName = null, string alias = null, string description = null,
        int? displayOrderMin = null, int? displayOrderMax = null)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, displayName, alias, description, displayOrderMin, displayOrderMax).LongCountAsync();
    }

    protected virtual IQueryable<PayStructure> ApplyFilter(IQueryable<PayStructure> query, string filterText, string name, string displayName, string alias, string description,
        int? displayOrderMin, int? displayOrderMax)
    {
        // filterText matches when any of Name, DisplayName, Alias or Description contains it. Each
        // field-specific argument is ANDed on top: filterText "base" with alias "A" keeps only
        // rows that satisfy both. A NULL column never satisfies its Contains test, and
        // whitespace-only arguments are ignored. The display order bounds are inclusive.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.DisplayName.Contains(filterText) || e.Alias.Contains(filterText) || e.Description.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(displayName), e => e.DisplayName.Contains(displayName))
            .WhereIf(!string.IsNullOrWhiteSpace(alias), e => e.Alias.Contains(alias))
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
            .WhereIf(displayOrderMin.HasValue, e => e.DisplayOrder >= displayOrderMin.Value)
            .WhereIf(displayOrderMax.HasValue, e => e.DisplayOrder <= displayOrderMax.Value);
    }
}
