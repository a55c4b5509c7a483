/*
 * Repository contract for staff annual costs. Each read pairs the cost row with its staff record,
 * and a separate count method takes the same filters so list pages can report a total.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Staffs;

public interface IStaffAnnualCostRepository : IRepository<StaffAnnualCost, Guid>
{
    /// <summary>
    /// Returns one cost row together with its Staff record, wrapped in
    /// StaffAnnualCostWithNavigationProperties.
    /// </summary>
    Task<StaffAnnualCostWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

    /// <summary>
    /// Every filter defaults to null. Paging defaults to skipCount 0 and maxResultCount
    /// int.MaxValue, so a call with no arguments asks for the full list.
    /// </summary>
    Task<List<StaffAnnualCostWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, Guid? fiscalYearId = null, string fiscalYearName = null, string fiscalYearCode = null,
        decimal? estimatedCostMin = null, decimal? estimatedCostMax = null, decimal? actualCostMin = null, decimal? actualCostMax = null,
        decimal? currentCostMin = null, decimal? currentCostMax = null, int? calendarYearMin = null, int? calendarYearMax = null,
        DateTime? startDateMin = null, DateTime? startDateMax = null, DateTime? endDateMin = null, DateTime? endDateMax = null, Guid? staffId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

    /// <summary>
    /// Mirrors the list filters one for one but has no sorting or paging arguments. Keep both
    /// signatures in step when a filter is added.
    /// </summary>
    Task<long> GetCountAsync(string filterText = null, Guid? fiscalYearId = null, string fiscalYearName = null, string fiscalYearCode = null,
        decimal? estimatedCostMin = null, decimal? estimatedCostMax = null, decimal? actualCostMin = null, decimal? actualCostMax = null,
        decimal? currentCostMin = null, decimal? currentCostMax = null, int? calendarYearMin = null, int? calendarYearMax = null,
        DateTime? startDateMin = null, DateTime? startDateMax = null, DateTime? endDateMin = null, DateTime? endDateMax = null, Guid? staffId = null);
}
