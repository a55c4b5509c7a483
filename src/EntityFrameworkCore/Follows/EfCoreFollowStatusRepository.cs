/*
 * Reads follow statuses from the school database with optional filters, a dynamic sort and paging.
 * The list and the count both build their query through ApplyFilter on the repository's queryable.
 * This keeps a count taken with the same arguments equal to the number of rows the list pages
 * through.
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

public class EfCoreFollowStatusRepository : EfCoreRepository<SchoolDbContext, FollowStatus, Guid>, IFollowStatusRepository
{
    public EfCoreFollowStatusRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<List<FollowStatus>> GetListAsync(string filterText = null, string name = null, bool? isPreSelected = null, int? displayOrderMin = null, int? displayOrderMax = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
    {
        // Filters, then sorts, then pages, so the skip and take act on a defined order of matching
        // rows only.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, isPreSelected, displayOrderMin, displayOrderMax);
        // A blank sorting text means DisplayOrder ascending. Otherwise System.Linq.Dynamic.Core
        // parses the text as a property name with an optional " desc".
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? nameof(FollowStatus.DisplayOrder) : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync();
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string name = null, bool? isPreSelected = null, int? displayOrderMin = null, int? displayOrderMax = null)
    {
        // Applies the same filters as the list but only counts, with no sort or paging.
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, isPreSelected, displayOrderMin, displayOrderMax).LongCountAsync();
    }

    protected virtual IQueryable<FollowStatus> ApplyFilter(IQueryable<FollowStatus> query, string filterText, string name, bool? isPreSelected, int? displayOrderMin, int? displayOrderMax)
    {
        // filterText and name both test only Name, so giving both keeps rows whose Name contains
        // each of the two texts. isPreSelected matches exactly when given, and the DisplayOrder
        // bounds are inclusive.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(isPreSelected.HasValue, e => e.IsPreSelected == isPreSelected.Value)
            .WhereIf(displayOrderMin.HasValue, e => e.DisplayOrder >= displayOrderMin.Value)
            .WhereIf(displayOrderMax.HasValue, e => e.DisplayOrder <= displayOrderMax.Value);
    }
}
