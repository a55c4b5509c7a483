/*
 * Queries StaffAnnualCost rows paired with their staff member.
 * GetQueryForNavigationPropertiesAsync builds a left join from each cost to Staff. The
 * single-item, list and count methods all start from that query, and the list and count run it
 * through the same ApplyFilter. Only the list sorts, newest StartDate first by default, and pages.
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
using Zaltavan.School.Staffs;

namespace Zaltavan.School.EntityFrameworkCore.Staffs;

public class EfCoreStaffAnnualCostRepository : EfCoreRepository<SchoolDbContext, StaffAnnualCost, Guid>, IStaffAnnualCostRepository
{
    public EfCoreStaffAnnualCostRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    /// <summary>
    /// Looks up the row by the cost's own Id inside the joined query. It throws
    /// EntityNotFoundException when no row matches, so callers never receive null.
    /// </summary>
    public virtual async Task<StaffAnnualCostWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
    {
        return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.StaffAnnualCost.Id == id)
            ?? throw new EntityNotFoundException(typeof(StaffAnnualCost), id);
    }

    public virtual async Task<List<StaffAnnualCostWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, Guid? fiscalYearId = null,
        string fiscalYearName = null, string fiscalYearCode = null,
        decimal? estimatedCostMin = null, decimal? estimatedCostMax = null, decimal? actualCostMin = null, decimal? actualCostMax = null,
        decimal? currentCostMin = null, decimal? currentCostMax = null, int? calendarYearMin = null, int? calendarYearMax = null,
        DateTime? startDateMin = null, DateTime? startDateMax = null, DateTime? endDateMin = null, DateTime? endDateMax = null, Guid? staffId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
    {
        var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, fiscalYearId, fiscalYearName, fiscalYearCode, estimatedCostMin, estimatedCostMax,
            actualCostMin, actualCostMax, currentCostMin, currentCostMax, calendarYearMin, calendarYearMax, startDateMin, startDateMax, endDateMin, endDateMax, staffId);
        // Rows are wrappers, so a custom sorting string must prefix the property with the wrapper
        // member, as in "Staff.FullName" or "StaffAnnualCost.CalendarYear". The default sorts by
        // StartDate descending, so the latest period comes first.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "StaffAnnualCost." + nameof(StaffAnnualCost.StartDate) + " desc" : sorting);
        // PageBy applies after sorting; the defaults return all matches.
        return await query.PageBy(skipCount, maxResultCount).ToListAsync();
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, Guid? fiscalYearId = null,
        string fiscalYearName = null, string fiscalYearCode = null,
        decimal? estimatedCostMin = null, decimal? estimatedCostMax = null, decimal? actualCostMin = null, decimal? actualCostMax = null,
        decimal? currentCostMin = null, decimal? currentCostMax = null, int? calendarYearMin = null, int? calendarYearMax = null,
        DateTime? startDateMin = null, DateTime? startDateMax = null, DateTime? endDateMin = null, DateTime? endDateMax = null, Guid? staffId = null)
    {
        // Counts over the same joined and filtered query without ordering or paging, giving the
        // total that a paged list draws from.
        return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, fiscalYearId, fiscalYearName, fiscalYearCode, estimatedCostMin, estimatedCostMax,
            actualCostMin, actualCostMax, currentCostMin, currentCostMax, calendarYearMin, calendarYearMax, startDateMin, startDateMax, endDateMin, endDateMax, staffId).LongCountAsync();
    }

    /// <summary>
    /// The join ... into ... DefaultIfEmpty pattern is a left outer join. A cost whose StaffId has
    /// no matching Staff row still appears, with Staff set to null, instead of being dropped.
    /// </summary>
    protected virtual async Task<IQueryable<StaffAnnualCostWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
    {
        var dbContext = await GetDbContextAsync();
        return from staffAnnualCost in dbContext.StaffAnnualCosts
               join staff in dbContext.Staffs on staffAnnualCost.StaffId equals staff.Id into staffs
               from staff in staffs.DefaultIfEmpty()
               select new StaffAnnualCostWithNavigationProperties { StaffAnnualCost = staffAnnualCost, Staff = staff };
    }

    /// <summary>
    /// Predicates are added only for arguments that are set, and they all combine with AND. The
    /// exception is inside filterText, which ORs the fiscal year name, the fiscal year code and the
    /// joined staff member's FullName. fiscalYearId and staffId compare IDs exactly. Every Min/Max
    /// pair is inclusive, so estimatedCostMin 1000 with estimatedCostMax 5000 keeps estimated costs
    /// from 1000 to 5000, both ends included.
    /// </summary>
    protected virtual IQueryable<StaffAnnualCostWithNavigationProperties> ApplyFilter(IQueryable<StaffAnnualCostWithNavigationProperties> query, string filterText, Guid? fiscalYearId,
        string fiscalYearName, string fiscalYearCode, decimal? estimatedCostMin, decimal? estimatedCostMax, decimal? actualCostMin, decimal? actualCostMax,
        decimal? currentCostMin, decimal? currentCostMax, int? calendarYearMin, int? calendarYearMax,
        DateTime? startDateMin, DateTime? startDateMax, DateTime? endDateMin, DateTime? endDateMax, Guid? staffId)
    {
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.StaffAnnualCost.FiscalYearName.Contains(filterText) || e.StaffAnnualCost.FiscalYearCode.Contains(filterText)
                || e.Staff.FullName.Contains(filterText))
            .WhereIf(fiscalYearId.HasValue, e => e.StaffAnnualCost.FiscalYearId == fiscalYearId)
            .WhereIf(!string.IsNullOrWhiteSpace(fiscalYearName), e => e.StaffAnnualCost.FiscalYearName.Contains(fiscalYearName))
            .WhereIf(!string.IsNullOrWhiteSpace(fiscalYearCode), e => e.StaffAnnualCost.FiscalYearCode.Contains(fiscalYearCode))
            .WhereIf(estimatedCostMin.HasValue, e => e.StaffAnnualCost.EstimatedCost >= estimatedCostMin.Value)
            .WhereIf(estimatedCostMax.HasValue, e => e.StaffAnnualCost.EstimatedCost <= estimatedCostMax.Value)
            .WhereIf(actualCostMin.HasValue, e => e.StaffAnnualCost.ActualCost >= actualCostMin.Value)
            .WhereIf(actualCostMax.HasValue, e => e.StaffAnnualCost.ActualCost <= actualCostMax.Value)
            .WhereIf(currentCostMin.HasValue, e => e.StaffAnnualCost.CurrentCost >= currentCostMin.Value)
            .WhereIf(currentCostMax.HasValue, e => e.StaffAnnualCost.CurrentCost <= currentCostMax.Value)
            .WhereIf(calendarYearMin.HasValue, e => e.StaffAnnualCost.CalendarYear >= calendarYearMin.Value)
            .WhereIf(calendarYearMax.HasValue, e => e.StaffAnnualCost.CalendarYear <= calendarYearMax.Value)
            .WhereIf(startDateMin.HasValue, e => e.StaffAnnualCost.StartDate >= startDateMin.Value)
            .WhereIf(startDateMax.HasValue, e => e.StaffAnnualCost.StartDate <= startDateMax.Value)
            .WhereIf(endDateMin.HasValue, e => e.StaffAnnualCost.EndDate >= endDateMin.Value)
            .WhereIf(endDateMax.HasValue, e => e.StaffAnnualCost.EndDate <= endDateMax.Value)
            .WhereIf(staffId.HasValue, e => e.StaffAnnualCost.StaffId == staffId);
    }
}
