/*
 * Reads follow-up ways from the school database with optional filters, a dynamic sort and paging.
 * GetListAsync and GetCountAsync run the same ApplyFilter over the repository's queryable. The
 * count therefore matches the rows the paged list is drawn from for the same arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.Follows;

namespace Zaltavan.School.EntityFrameworkCore.Follows;

public class EfCoreFollowUpWayRepository : EfCoreRepository<SchoolDbContext, FollowUpWay, Guid>, IFollowUpWayRepository
{
    public EfCoreFollowUpWayRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<List<FollowUpWay>> GetListAsync(string filterText = null, string name = null, string description = null, int? displayOrderMin = null, int? displayOrderMax = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
    {
        // The filter comes first, so paging counts only rows that pass every supplied condition.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, description, displayOrderMin, displayOrderMax);
        // With no sorting text, rows are ordered by DisplayOrder ascending. A supplied text is
        // parsed as a property name and may end in " desc".
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? nameof(FollowUpWay.DisplayOrder) : sorting);
        // For example, skipCount 5 with maxResultCount 5 returns the 6th to 10th matching ways.
        return await query.PageBy(skipCount, maxResultCount).ToListAsync();
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string name = null, string description = null, int? displayOrderMin = null, int? displayOrderMax = null)
    {
        // Uses the same filters as the list and returns only their count.
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, description, displayOrderMin, displayOrderMax).LongCountAsync();
    }

    protected virtual IQueryable<FollowUpWay> ApplyFilter(IQueryable<FollowUpWay> query, string filterText, string name, string description, int? displayOrderMin, int? displayOrderMax)
    {
        // Conditions are added only for supplied values and all must hold together. filterText
        // matches Name or Description, and the DisplayOrder bounds include their limits: min 3
        // with no max keeps every way ordered 3 or higher.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.Description.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
            .WhereIf(displayOrderMin.HasValue, e => e.DisplayOrder >= displayOrderMin.Value)
            .WhereIf(displayOrderMax.HasValue, e => e.DisplayOrder <= displayOrderMax.Value);
    }
}
