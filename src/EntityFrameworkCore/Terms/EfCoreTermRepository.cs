/*
 * Reads terms joined to their measure unit. GetQueryForNavigationPropertiesAsync builds the left
 * join and ApplyFilter narrows it. The single-record, list and count methods all start from the
 * joined query, so filters and sort paths address the term through the Term member. The queries
 * are composed lazily and run by FirstOrDefaultAsync, ToListAsync or LongCountAsync.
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
using Zaltavan.School.Terms;

namespace Zaltavan.School.EntityFrameworkCore.Terms;

public class EfCoreTermRepository : EfCoreRepository<SchoolDbContext, Term, Guid>, ITermRepository
{
    public EfCoreTermRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<TermWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
    {
        // Unlike the student lookup, which returns null, a missing id here raises
        // EntityNotFoundException, so callers need no null check.
        return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.Term.Id == id)
            ?? throw new EntityNotFoundException(typeof(Term), id);
    }

    public virtual async Task<List<TermWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string name = null, string displayName = null,
        string description = null, string code = null, int? periodMin = null, int? periodMax = null, string termType = null,
        int? displayOrderMin = null, int? displayOrderMax = null, Guid? termMeasureUnitId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
    {
        var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, name, displayName, description, code, periodMin, periodMax, termType, displayOrderMin, displayOrderMax, termMeasureUnitId);
        // The default order is ascending Term.DisplayOrder. A caller's sorting string must use the
        // same wrapper paths, such as "Term.Code" or "TermMeasureUnit.DisplayOrder".
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Term.DisplayOrder" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync();
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string name = null, string displayName = null,
        string description = null, string code = null, int? periodMin = null, int? periodMax = null, string termType = null,
        int? displayOrderMin = null, int? displayOrderMax = null, Guid? termMeasureUnitId = null)
    {
        // Filters the same joined query as the list, without sorting or paging, so the count
        // matches the list's total for equal criteria.
        return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, name, displayName, description, code, periodMin, periodMax, termType, displayOrderMin, displayOrderMax, termMeasureUnitId).LongCountAsync();
    }

    protected virtual async Task<IQueryable<TermWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
    {
        var dbContext = await GetDbContextAsync();
        // The left join keeps terms whose TermMeasureUnitId is null or points at no unit, with
        // TermMeasureUnit left null.
        return from term in dbContext.Terms
               join termMeasureUnit in dbContext.TermMeasureUnits on term.TermMeasureUnitId equals termMeasureUnit.Id into termMeasureUnits
               from termMeasureUnit in termMeasureUnits.DefaultIfEmpty()
               select new TermWithNavigationProperties { Term = term, TermMeasureUnit = termMeasureUnit };
    }

    protected virtual IQueryable<TermWithNavigationProperties> ApplyFilter(IQueryable<TermWithNavigationProperties> query, string filterText, string name,
        string displayName, string description, string code, int? periodMin, int? periodMax, string termType,
        int? displayOrderMin, int? displayOrderMax, Guid? termMeasureUnitId)
    {
        // filterText matches when any of Name, DisplayName, Description, Code or TermType contains
        // it; every other criterion combines with AND. termType is a substring match, not
        // equality, so "A" also finds any type containing A. Period and display order bounds are
        // inclusive.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Term.Name.Contains(filterText) || e.Term.DisplayName.Contains(filterText) || e.Term.Description.Contains(filterText) || e.Term.Code.Contains(filterText) || e.Term.TermType.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Term.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(displayName), e => e.Term.DisplayName.Contains(displayName))
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Term.Description.Contains(description))
            .WhereIf(!string.IsNullOrWhiteSpace(code), e => e.Term.Code.Contains(code))
            .WhereIf(periodMin.HasValue, e => e.Term.Period >= periodMin.Value)
            .WhereIf(periodMax.HasValue, e => e.Term.Period <= periodMax.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(termType), e => e.Term.TermType.Contains(termType))
            .WhereIf(displayOrderMin.HasValue, e => e.Term.DisplayOrder >= displayOrderMin.Value)
            .WhereIf(displayOrderMax.HasValue, e => e.Term.DisplayOrder <= displayOrderMax.Value)
            .WhereIf(termMeasureUnitId.HasValue, e => e.Term.TermMeasureUnitId == termMeasureUnitId);
    }
}
