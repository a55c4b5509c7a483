/*
 * Reads pay items from the database together with the salary and the pay unit each one references.
 * It serves three kinds of read: a lookup of one item, a filtered and paged list, and a count that
 * matches that list. Every read starts from GetQueryForNavigationPropertiesAsync, which left-joins
 * both related tables into one wrapper row. ApplyFilter then narrows that query; the list method
 * adds sorting and paging, while the count method does neither. Nothing reaches the database until
 * the final async call, so each public method runs as a single query.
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

/// <summary>
/// Builds on the ABP EF Core repository, which supplies the standard entity operations and the
/// GetDbContextAsync call used below.
/// </summary>
public class EfCorePayItemRepository : EfCoreRepository<SchoolDbContext, PayItem, Guid>, IPayItemRepository
{
    public EfCorePayItemRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    /// <summary>
    /// Looks up the joined row whose pay item key equals id. When nothing matches,
    /// FirstOrDefaultAsync yields null and the ?? turns that into an EntityNotFoundException
    /// carrying the type and the id, so callers never get null back.
    /// </summary>
    public virtual async Task<PayItemWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
    {
        return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.PayItem.Id == id)
            ?? throw new EntityNotFoundException(typeof(PayItem), id);
    }

    public virtual async Task<List<PayItemWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string name = null,
        decimal? baseAmountMin = null, decimal? baseAmountMax = null, decimal? factorMin = null, decimal? factorMax = null,
        decimal? dueMin = null, decimal? dueMax = null, decimal? actualPaidMin = null, decimal? actualPaidMax = null, int? displayOrderMin = null, int? displayOrderMax = null,
        Guid? salaryId = null, Guid? payUnitId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
    {
        // The list and count methods pass the same arguments, in the same order, to the same
        // ApplyFilter over the same joined query. That keeps the count equal to the total behind
        // all pages of this list.
        var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, name, baseAmountMin, baseAmountMax, factorMin, factorMax,
            dueMin, dueMax, actualPaidMin, actualPaidMax, displayOrderMin, displayOrderMax, salaryId, payUnitId);
        // Sorting is a System.Linq.Dynamic.Core expression evaluated against the wrapper type, so
        // property paths need a "PayItem.", "Salary." or "PayUnit." prefix, for example
        // "PayItem.Due desc". A null or whitespace-only value falls back to ascending display
        // order.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "PayItem." + nameof(PayItem.DisplayOrder) : sorting);
        // PageBy skips skipCount rows and takes maxResultCount of the sorted result. Skip 20 with
        // max 10 returns rows 21 to 30; the defaults 0 and int.MaxValue return every matching row.
        return await query.PageBy(skipCount, maxResultCount).ToListAsync();
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string name = null,
        decimal? baseAmountMin = null, decimal? baseAmountMax = null, decimal? factorMin = null, decimal? factorMax = null,
        decimal? dueMin = null, decimal? dueMax = null, decimal? actualPaidMin = null, decimal? actualPaidMax = null, int? displayOrderMin = null, int? displayOrderMax = null,
        Guid? salaryId = null, Guid? payUnitId = null)
    {
        return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, name, baseAmountMin, baseAmountMax, factorMin, factorMax,
            dueMin, dueMax, actualPaidMin, actualPaidMax, displayOrderMin, displayOrderMax, salaryId, payUnitId).LongCountAsync();
    }

    protected virtual async Task<IQueryable<PayItemWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
    {
        var dbContext = await GetDbContextAsync();
        // Using join…into followed by DefaultIfEmpty makes both joins left outer joins. A pay item
        // whose SalaryId or PayUnitId matches no row is still returned, with Salary or PayUnit set
        // to null.
        return from payItem in dbContext.PayItems
               join salary in dbContext.Salaries on payItem.SalaryId equals salary.Id into salaries
               from salary in salaries.DefaultIfEmpty()
               join payUnit in dbContext.PayUnits on payItem.PayUnitId equals payUnit.Id into payUnits
               from payUnit in payUnits.DefaultIfEmpty()
               select new PayItemWithNavigationProperties { PayItem = payItem, Salary = salary, PayUnit = payUnit };
    }

    protected virtual IQueryable<PayItemWithNavigationProperties> ApplyFilter(IQueryable<PayItemWithNavigationProperties> query, string filterText, string name,
        decimal? baseAmountMin, decimal? baseAmountMax, decimal? factorMin, decimal? factorMax,
        decimal? dueMin, decimal? dueMax, decimal? actualPaidMin, decimal? actualPaidMax, int? displayOrderMin, int? displayOrderMax,
        Guid? salaryId, Guid? payUnitId)
    {
        // Each WhereIf adds its predicate only when its condition is true, so null or blank
        // arguments leave that field unfiltered. Min and max bounds are inclusive and combine with
        // AND: baseAmountMin 100 with baseAmountMax 200 keeps amounts from 100 through 200, and a
        // min above its max returns nothing. filterText and name both test Name, so giving both
        // requires both substrings to appear. Whether Contains ignores case depends on the
        // database collation.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.PayItem.Name.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.PayItem.Name.Contains(name))
            .WhereIf(baseAmountMin.HasValue, e => e.PayItem.BaseAmount >= baseAmountMin.Value)
            .WhereIf(baseAmountMax.HasValue, e => e.PayItem.BaseAmount <= baseAmountMax.Value)
            .WhereIf(factorMin.HasValue, e => e.PayItem.Factor >= factorMin.Value)
            .WhereIf(factorMax.HasValue, e => e.PayItem.Factor <= factorMax.Value)
            .WhereIf(dueMin.HasValue, e => e.PayItem.Due >= dueMin.Value)
            .WhereIf(dueMax.HasValue, e => e.PayItem.Due <= dueMax.Value)
            .WhereIf(actualPaidMin.HasValue, e => e.PayItem.ActualPaid >= actualPaidMin.Value)
            .WhereIf(actualPaidMax.HasValue, e => e.PayItem.ActualPaid <= actualPaidMax.Value)
            .WhereIf(displayOrderMin.HasValue, e => e.PayItem.DisplayOrder >= displayOrderMin.Value)
            .WhereIf(displayOrderMax.HasValue, e => e.PayItem.DisplayOrder <= displayOrderMax.Value)
            .WhereIf(salaryId.HasValue, e => e.PayItem.SalaryId == salaryId)
            .WhereIf(payUnitId.HasValue, e => e.PayItem.PayUnitId == payUnitId);
    }
}
