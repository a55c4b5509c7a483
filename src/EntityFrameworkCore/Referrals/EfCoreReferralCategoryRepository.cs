/*
 * Lists and counts ReferralCategory rows through one shared ApplyFilter, so the count shown beside
 * a page reflects the same conditions as the page. Only GetListAsync adds ordering and paging,
 * with DisplayOrder ascending as the default order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.Referrals;

namespace Zaltavan.School.EntityFrameworkCore.Referrals;

public class EfCoreReferralCategoryRepository : EfCoreRepository<SchoolDbContext, ReferralCategory, Guid>, IReferralCategoryRepository
{
    public EfCoreReferralCategoryRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<List<ReferralCategory>> GetListAsync(string filterText = null, string name = null, string alias = null, string displayName = null, string code = null, string description = null, ReferralType? referralType = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, alias, displayName, code, description, referralType, isActive, displayOrderMin, displayOrderMax);
        // With sorting blank, DisplayOrder values 3, 1, 2 come back as 1, 2, 3. Rows with equal
        // DisplayOrder have no further tie-break, so their relative order, and which of them fall
        // on a page boundary, is left to the database.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? nameof(ReferralCategory.DisplayOrder) : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync();
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string name = null, string alias = null, string displayName = null, string code = null, string description = null, ReferralType? referralType = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, alias, displayName, code, description, referralType, isActive, displayOrderMin, displayOrderMax).LongCountAsync();
    }

    protected virtual IQueryable<ReferralCategory> ApplyFilter(IQueryable<ReferralCategory> query, string filterText, string name, string alias, string displayName, string code, string description, ReferralType? referralType, bool? isActive, int? displayOrderMin, int? displayOrderMax)
    {
        // filterText matches if any of Name, Alias, DisplayName, Code or Description contains it,
        // while each per-field text filter narrows one column, and all set conditions combine with
        // AND. referralType and isActive are exact matches only when given, so an isActive of null
        // returns active and inactive categories alike. displayOrderMin and displayOrderMax are
        // inclusive, so 2 and 4 keep orders 2, 3 and 4.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.Alias.Contains(filterText) || e.DisplayName.Contains(filterText) || e.Code.Contains(filterText) || e.Description.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(alias), e => e.Alias.Contains(alias))
            .WhereIf(!string.IsNullOrWhiteSpace(displayName), e => e.DisplayName.Contains(displayName))
            .WhereIf(!string.IsNullOrWhiteSpace(code), e => e.Code.Contains(code))
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
            .WhereIf(referralType.HasValue, e => e.ReferralType == referralType.Value)
            .WhereIf(isActive.HasValue, e => e.IsActive == isActive.Value)
            .WhereIf(displayOrderMin.HasValue, e => e.DisplayOrder >= displayOrderMin.Value)
            .WhereIf(displayOrderMax.HasValue, e => e.DisplayOrder <= displayOrderMax.Value);
    }
}
