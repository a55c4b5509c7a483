/*
 * Reads the links between pay structures and pay units, each carrying its own amounts, display
 * order and flags, joined to the pay unit and pay structure it points to.
 * GetQueryForNavigationPropertiesAsync builds the left-joined query that every read starts from.
 * ApplyFilter narrows that query; the list method then sorts and pages it, and the count method
 * counts it unsorted and unpaged. The lookup by id reuses the same joined query and throws when
 * the link is absent.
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
/// Builds on the ABP EF Core repository, which provides the standard entity operations and the
/// database context access used below.
/// </summary>
public class EfCorePayStructurePayUnitRepository : EfCoreRepository<SchoolDbContext, PayStructurePayUnit, Guid>, IPayStructurePayUnitRepository
{
    public EfCorePayStructurePayUnitRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    /// <summary>
    /// Returns the joined row whose link id equals id. A missing row makes FirstOrDefaultAsync
    /// yield null, which the ?? turns into an EntityNotFoundException naming PayStructurePayUnit
    /// and the id.
    /// </summary>
    public virtual async Task<PayStructurePayUnitWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
    {
        return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.PayStructurePayUnit.Id == id)
            ?? throw new EntityNotFoundException(typeof(PayStructurePayUnit), id);
    }

    public virtual async Task<List<PayStructurePayUnitWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, Guid? payStructureId = null, Guid? payUnitId = null,
        decimal? baseAmountMin = null, decimal? baseAmountMax = null, decimal? factorMin = null, decimal? factorMax = null, bool? isAutomaticallyCalculateEnabled = null,
        int? displayOrderMin = null, int? displayOrderMax = null, bool? isDeduction = null, bool? keepDueSameAsActual = null, bool? notIncludedInTotal = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
    {
        // ApplyFilter takes its arguments by position, and several neighbours share a type (the
        // decimal? bounds, the bool? flags). A reordering would therefore still compile but filter
        // the wrong column. This call and the one in GetCountAsync must keep the same order so
        // that pages and totals agree.
        var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, payStructureId, payUnitId, baseAmountMin, baseAmountMax, factorMin, factorMax,
            isAutomaticallyCalculateEnabled, displayOrderMin, displayOrderMax, isDeduction, keepDueSameAsActual, notIncludedInTotal);
        // The default order is ascending by the link's own DisplayOrder. A custom string is parsed
        // by Dynamic LINQ against the wrapper type, so it must use a "PayStructurePayUnit.",
        // "PayUnit." or "PayStructure." path, for example "PayUnit.Name desc".
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "PayStructurePayUnit." + nameof(PayStructurePayUnit.DisplayOrder) : sorting);
        // Skips skipCount rows and then takes maxResultCount. With the defaults 0 and
        // int.MaxValue, every filtered row is returned.
        return await query.PageBy(skipCount, maxResultCount).ToListAsync();
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, Guid? payStructureId = null, Guid? payUnitId = null,
        decimal? baseAmountMin = null, decimal? baseAmountMax = null, decimal? factorMin = null, decimal? factorMax = null, bool? isAutomaticallyCalculateEnabled = null,
        int? displayOrderMin = null, int? displayOrderMax = null, bool? isDeduction = null, bool? keepDueSameAsActual = null, bool? notIncludedInTotal = null)
    {
        return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, payStructureId, payUnitId, baseAmountMin, baseAmountMax, factorMin, factorMax,
            isAutomaticallyCalculateEnabled, displayOrderMin, displayOrderMax, isDeduction, keepDueSameAsActual, notIncludedInTotal).LongCountAsync();
    }

    protected virtual async Task<IQueryable<PayStructurePayUnitWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
    {
        var dbContext = await GetDbContextAsync();
        // Both joins are left outer joins. A link whose PayUnitId or PayStructureId matches no row
        // is kept, with PayUnit or PayStructure set to null, so readers of the result must allow
        // for either being absent.
        return from payStructurePayUnit in dbContext.PayStructurePayUnits
               join payUnit in dbContext.PayUnits on payStructurePayUnit.PayUnitId equals payUnit.Id into payUnits
               from payUnit in payUnits.DefaultIfEmpty()
               join payStructure in dbContext.PayStructures on payStructurePayUnit.PayStructureId equals payStructure.Id into payStructures
               from payStructure in payStructures.DefaultIfEmpty()
               select new PayStructurePayUnitWithNavigationProperties { PayStructurePayUnit = payStructurePayUnit, PayUnit = payUnit, PayStructure = payStructure };
    }

    protected virtual IQueryable<PayStructurePayUnitWithNavigationProperties> ApplyFilter(IQueryable<PayStructurePayUnitWithNavigationProperties> query, string filterText,
        Guid? payStructureId, Guid? payUnitId, decimal? baseAmountMin, decimal? baseAmountMax, decimal? factorMin, decimal? factorMax, bool? isAutomaticallyCalculateEnabled,
        int? displayOrderMin, int? displayOrderMax, bool? isDeduction, bool? keepDueSameAsActual, bool? notIncludedInTotal)
    {
        // filterText searches the names of the joined pay unit and pay structure, not any field of
        // the link itself. Where a joined row is missing, its name is NULL in SQL, so that row can
        // match only through the other name. Each bool? filter applies for both true and false and
        // is skipped only when null: isDeduction false keeps only non-deduction links. Numeric
        // bounds are inclusive and are ANDed together.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.PayUnit.Name.Contains(filterText) || e.PayStructure.Name.Contains(filterText))
            .WhereIf(payStructureId.HasValue, e => e.PayStructurePayUnit.PayStructureId == payStructureId)
            .WhereIf(payUnitId.HasValue, e => e.PayStructurePayUnit.PayUnitId == payUnitId)
            .WhereIf(baseAmountMin.HasValue, e => e.PayStructurePayUnit.BaseAmount >= baseAmountMin.Value)
            .WhereIf(baseAmountMax.HasValue, e => e.PayStructurePayUnit.BaseAmount <= baseAmountMax.Value)
            .WhereIf(factorMin.HasValue, e => e.PayStructurePayUnit.Factor >= factorMin.Value)
            .WhereIf(factorMax.HasValue, e => e.PayStructurePayUnit.Factor <= factorMax.Value)
            .WhereIf(isAutomaticallyCalculateEnabled.HasValue, e => e.PayStructurePayUnit.IsAutomaticallyCalculateEnabled == isAutomaticallyCalculateEnabled)
            .WhereIf(displayOrderMin.HasValue, e => e.PayStructurePayUnit.DisplayOrder >= displayOrderMin.Value)
            .WhereIf(displayOrderMax.HasValue, e => e.PayStructurePayUnit.DisplayOrder <= displayOrderMax.Value)
            .WhereIf(isDeduction.HasValue, e => e.PayStructurePayUnit.IsDeduction == isDeduction)
            .WhereIf(keepDueSameAsActual.HasValue, e => e.PayStructurePayUnit.KeepDueSameAsActual == keepDueSameAsActual)
            .WhereIf(notIncludedInTotal.HasValue, e => e.PayStructurePayUnit.NotIncludedInTotal == notIncludedInTotal);
    }
}
