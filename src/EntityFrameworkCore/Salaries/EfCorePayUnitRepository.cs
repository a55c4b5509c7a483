/*
 * Reads pay units together with the pay unit category each belongs to, as a lookup by id, a
 * filtered and paged list, and a matching count. GetQueryForNavigationPropertiesAsync left-joins
 * the category table and is the starting point of every read. ApplyFilter narrows that query for
 * both the list and the count. Only the list applies sorting and paging, so the count covers every
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.Salaries;

namespace Zaltavan.School.EntityFrameworkCore.Salaries;

public class EfCorePayUnitRepository : EfCoreRepository<SchoolDbContext, PayUnit, Guid>, IPayUnitRepository
{
    public EfCorePayUnitRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    /// <summary>
    /// Takes the first joined row whose pay unit id equals id. A null result becomes an
    /// EntityNotFoundException naming PayUnit and the id.
    /// </summary>
    public virtual async Task<PayUnitWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
    {
        return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.PayUnit.Id == id)
            ?? throw new EntityNotFoundException(typeof(PayUnit), id);
    }

    public virtual async Task<List<PayUnitWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string name = null, string alias = null, string displayName = null,
        PayUnitType? payUnitType = null, Guid? payUnitCategoryId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
    {
        var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, name, alias, displayName, payUnitType, payUnitCategoryId);
        // Unlike the other lists in these repositories, the default order here is by PayUnit.Name
        // ascending. It is therefore alphabetical under the database collation. A custom sort
        // string needs a "PayUnit." or "PayUnitCategory." path, because it is evaluated against
        // the wrapper type.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "PayUnit." + nameof(PayUnit.Name) : sorting);
        // Skips skipCount rows and then takes maxResultCount. The defaults return all filtered
        // rows.
        return await query.PageBy(skipCount, maxResultCount).ToListAsync();
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string name = null, string alias = null, string displayName = null,
        PayUnitType? payUnitType = null, Guid? payUnitCategoryId = null)
    {
        return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, name, alias, displayName, payUnitType, payUnitCategoryId).LongCountAsync();
    }

    protected virtual async Task<IQueryable<PayUnitWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
    {
        var dbContext = await GetDbContextAsync();
        // A left outer join, so a pay unit whose PayUnitCategoryId matches no category is still
        // returned, with PayUnitCategory set to null.
        return from payUnit in dbContext.PayUnits
               join payUnitCategory in dbContext.PayUnitCategories on payUnit.PayUnitCategoryId equals payUnitCategory.Id into payUnitCategories
               from payUnitCategory in payUnitCategories.DefaultIfEmpty()
               select new PayUnitWithNavigationProperties { PayUnit = payUnit, PayUnitCategory = payUnitCategory };
    }

    protected virtual IQueryable<PayUnitWithNavigationProperties> ApplyFilter(IQueryable<PayUnitWithNavigationProperties> query, string filterText, string name, string alias, string displayName,
        PayUnitType? payUnitType, Guid? payUnitCategoryId)
    {
        // filterText matches when Name, Alias or DisplayName contains it, and the other string
        // arguments each test their own field. payUnitType is compared as a nullable enum and
        // applies only when given. The category filter compares the pay unit's own foreign key
        // column, not the joined category, so it still selects rows whose category row is missing.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.PayUnit.Name.Contains(filterText) || e.PayUnit.Alias.Contains(filterText) || e.PayUnit.DisplayName.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.PayUnit.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(alias), e => e.PayUnit.Alias.Contains(alias))
            .WhereIf(!string.IsNullOrWhiteSpace(displayName), e => e.PayUnit.DisplayName.Contains(displayName))
            .WhereIf(payUnitType.HasValue, e => e.PayUnit.PayUnitType == payUnitType)
            .WhereIf(payUnitCategoryId.HasValue, e => e.PayUnit.PayUnitCategoryId == payUnitCategoryId);
    }
}
