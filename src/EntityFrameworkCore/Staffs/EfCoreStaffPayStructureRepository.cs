/*
 * Queries StaffPayStructure rows together with the staff member and the pay structure they link.
 * GetQueryForNavigationPropertiesAsync left-joins both, and the by-id, list and count methods all
 * read from it. The list and count share ApplyFilter, so their matching rows agree. Only the list
 * sorts, by BeginDate ascending by default, and pages.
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

public class EfCoreStaffPayStructureRepository : EfCoreRepository<SchoolDbContext, StaffPayStructure, Guid>, IStaffPayStructureRepository
{
    public EfCoreStaffPayStructureRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    /// <summary>
    /// Finds the row by the StaffPayStructure's own Id. It throws EntityNotFoundException rather
    /// than returning null when nothing matches.
    /// </summary>
    public virtual async Task<StaffPayStructureWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
    {
        return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.StaffPayStructure.Id == id)
            ?? throw new EntityNotFoundException(typeof(StaffPayStructure), id);
    }

    /// <summary>
    /// The two bool? arguments are three-way: null skips the filter, while true or false keeps only
    /// rows whose IsPaid or LockCurrentCost equals that value.
    /// </summary>
    public virtual async Task<List<StaffPayStructureWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null,
        DateTime? beginDateMin = null, DateTime? beginDateMax = null, DateTime? endDateMin = null, DateTime? endDateMax = null,
        decimal? estimatedCostMin = null, decimal? estimatedCostMax = null, bool? isPaid = null, DateTime? paidTimeMin = null, DateTime? paidTimeMax = null,
        DateTime? salaryDateMin = null, DateTime? salaryDateMax = null, decimal? actualCostMin = null, decimal? actualCostMax = null,
        decimal? currentCostMin = null, decimal? currentCostMax = null, bool? lockCurrentCost = null, Guid? staffId = null, Guid? payStructureId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
    {
        var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, beginDateMin, beginDateMax, endDateMin, endDateMax, estimatedCostMin, estimatedCostMax,
            isPaid, paidTimeMin, paidTimeMax, salaryDateMin, salaryDateMax, actualCostMin, actualCostMax, currentCostMin, currentCostMax, lockCurrentCost, staffId, payStructureId);
        // Sort strings address the wrapper's members, such as "PayStructure.Name" or
        // "StaffPayStructure.SalaryDate desc". A blank value orders by the assignment's BeginDate,
        // earliest first.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "StaffPayStructure." + nameof(StaffPayStructure.BeginDate) : sorting);
        // PageBy(skipCount, maxResultCount) skips and then takes; skip 0 with take int.MaxValue
        // returns every match.
        return await query.PageBy(skipCount, maxResultCount).ToListAsync();
    }

    public virtual async Task<long> GetCountAsync(string filterText = null,
        DateTime? beginDateMin = null, DateTime? beginDateMax = null, DateTime? endDateMin = null, DateTime? endDateMax = null,
        decimal? estimatedCostMin = null, decimal? estimatedCostMax = null, bool? isPaid = null, DateTime? paidTimeMin = null, DateTime? paidTimeMax = null,
        DateTime? salaryDateMin = null, DateTime? salaryDateMax = null, decimal? actualCostMin = null, decimal? actualCostMax = null,
        decimal? currentCostMin = null, decimal? currentCostMax = null, bool? lockCurrentCost = null, Guid? staffId = null, Guid? payStructureId = null)
    {
        // Uses the identical joined and filtered query, minus ordering and paging, so the number
        // equals the rows the list could return across all pages.
        return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, beginDateMin, beginDateMax, endDateMin, endDateMax, estimatedCostMin, estimatedCostMax,
            isPaid, paidTimeMin, paidTimeMax, salaryDateMin, salaryDateMax, actualCostMin, actualCostMax, currentCostMin, currentCostMax, lockCurrentCost, staffId, payStructureId).LongCountAsync();
    }

    /// <summary>
    /// Each join ... into ... DefaultIfEmpty is a left outer join, so an assignment keeps its row
    /// even when its StaffId or PayStructureId finds no match; the missing side is null in the
    /// wrapper. Each join matches on the other entity's Id, so an assignment yields at most one
    /// row.
    /// </summary>
    protected virtual async Task<IQueryable<StaffPayStructureWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
    {
        var dbContext = await GetDbContextAsync();
        return from staffPayStructure in dbContext.StaffPayStructures
               join staff in dbContext.Staffs on staffPayStructure.StaffId equals staff.Id into staffs
               from staff in staffs.DefaultIfEmpty()
               join payStructure in dbContext.PayStructures on staffPayStructure.PayStructureId equals payStructure.Id into payStructures
               from payStructure in payStructures.DefaultIfEmpty()
               select new StaffPayStructureWithNavigationProperties { StaffPayStructure = staffPayStructure, Staff = staff, PayStructure = payStructure };
    }

    /// <summary>
    /// Only set arguments add predicates, and they combine with AND. filterText searches the joined
    /// staff member's FullName and the pay structure's Name, not any column of the assignment
    /// itself. Range bounds are inclusive: actualCostMin 500 with actualCostMax 500 keeps only rows
    /// whose ActualCost is exactly 500. staffId and payStructureId match IDs exactly.
    /// </summary>
    protected virtual IQueryable<StaffPayStructureWithNavigationProperties> ApplyFilter(IQueryable<StaffPayStructureWithNavigationProperties> query, string filterText,
        DateTime? beginDateMin, DateTime? beginDateMax, DateTime? endDateMin, DateTime? endDateMax,
        decimal? estimatedCostMin, decimal? estimatedCostMax, bool? isPaid, DateTime? paidTimeMin, DateTime? paidTimeMax,
        DateTime? salaryDateMin, DateTime? salaryDateMax, decimal? actualCostMin, decimal? actualCostMax,
        decimal? currentCostMin, decimal? currentCostMax, bool? lockCurrentCost, Guid? staffId, Guid? payStructureId)
    {
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Staff.FullName.Contains(filterText) || e.PayStructure.Name.Contains(filterText))
            .WhereIf(beginDateMin.HasValue, e => e.StaffPayStructure.BeginDate >= beginDateMin.Value)
            .WhereIf(beginDateMax.HasValue, e => e.StaffPayStructure.BeginDate <= beginDateMax.Value)
            .WhereIf(endDateMin.HasValue, e => e.StaffPayStructure.EndDate >= endDateMin.Value)
            .WhereIf(endDateMax.HasValue, e => e.StaffPayStructure.EndDate <= endDateMax.Value)
            .WhereIf(estimatedCostMin.HasValue, e => e.StaffPayStructure.EstimatedCost >= estimatedCostMin.Value)
            .WhereIf(estimatedCostMax.HasValue, e => e.StaffPayStructure.EstimatedCost <= estimatedCostMax.Value)
            .WhereIf(isPaid.HasValue, e => e.StaffPayStructure.IsPaid == isPaid)
            .WhereIf(paidTimeMin.HasValue, e => e.StaffPayStructure.PaidTime >= paidTimeMin.Value)
            .WhereIf(paidTimeMax.HasValue, e => e.StaffPayStructure.PaidTime <= paidTimeMax.Value)
            .WhereIf(salaryDateMin.HasValue, e => e.StaffPayStructure.SalaryDate >= salaryDateMin.Value)
            .WhereIf(salaryDateMax.HasValue, e => e.StaffPayStructure.SalaryDate <= salaryDateMax.Value)
            .WhereIf(actualCostMin.HasValue, e => e.StaffPayStructure.ActualCost >= actualCostMin.Value)
            .WhereIf(actualCostMax.HasValue, e => e.StaffPayStructure.ActualCost <= actualCostMax.Value)
            .WhereIf(currentCostMin.HasValue, e => e.StaffPayStructure.CurrentCost >= currentCostMin.Value)
            .WhereIf(currentCostMax.HasValue, e => e.StaffPayStructure.CurrentCost <= currentCostMax.Value)
            .WhereIf(lockCurrentCost.HasValue, e => e.StaffPayStructure.LockCurrentCost == lockCurrentCost)
            .WhereIf(staffId.HasValue, e => e.StaffPayStructure.StaffId == staffId)
            .WhereIf(payStructureId.HasValue, e => e.StaffPayStructure.PayStructureId == payStructureId);
    }
}
