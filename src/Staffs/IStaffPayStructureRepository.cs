/*
 * Repository contract for staff pay structures. Reads pair each row with its Staff and
 * PayStructure, and a count method accepts the same filters for paging totals.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Staffs;

public interface IStaffPayStructureRepository : IRepository<StaffPayStructure, Guid>
{
    /// <summary>
    /// Returns one pay structure row with its Staff and PayStructure, wrapped in
    /// StaffPayStructureWithNavigationProperties.
    /// </summary>
    Task<StaffPayStructureWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

    /// <summary>
    /// Filters are all optional. The date and cost ranges come as Min and Max pairs, and isPaid and
    /// lockCurrentCost are nullable so they can be omitted. The defaults of skip 0 and int.MaxValue
    /// return the full filtered list.
    /// </summary>
    Task<List<StaffPayStructureWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, DateTime? beginDateMin = null, DateTime? beginDateMax = null, DateTime? endDateMin = null, DateTime? endDateMax = null,
        decimal? estimatedCostMin = null, decimal? estimatedCostMax = null, bool? isPaid = null, DateTime? paidTimeMin = null, DateTime? paidTimeMax = null,
        DateTime? salaryDateMin = null, DateTime? salaryDateMax = null, decimal? actualCostMin = null, decimal? actualCostMax = null,
        decimal? currentCostMin = null, decimal? currentCostMax = null, bool? lockCurrentCost = null, Guid? staffId = null, Guid? payStructureId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

    /// <summary>
    /// Carries the same filter list as GetListWithNavigationPropertiesAsync without sorting or
    /// paging; both must change together.
    /// </summary>
    Task<long> GetCountAsync(string filterText = null, DateTime? beginDateMin = null, DateTime? beginDateMax = null, DateTime? endDateMin = null, DateTime? endDateMax = null,
        decimal? estimatedCostMin = null, decimal? estimatedCostMax = null, bool? isPaid = null, DateTime? paidTimeMin = null, DateTime? paidTimeMax = null,
        DateTime? salaryDateMin = null, DateTime? salaryDateMax = null, decimal? actualCostMin = null, decimal? actualCostMax = null,
        decimal? currentCostMin = null, decimal? currentCostMax = null, bool? lockCurrentCost = null, Guid? staffId = null, Guid? payStructureId = null);
}
