/*
 * Repository contract for the lines that attach pay units to pay structures, with list and count
 * queries that join each line to both its structure and its unit.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Salaries;

public interface IPayStructurePayUnitRepository : IRepository<PayStructurePayUnit, Guid>
{
    Task<PayStructurePayUnitWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

    /// <summary>
    /// The bool? flag filters default to null like the other filters, so a caller can name a flag
    /// such as isDeduction or leave it out. Paging defaults to skip 0 and take int.MaxValue.
    /// </summary>
    Task<List<PayStructurePayUnitWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, Guid? payStructureId = null, Guid? payUnitId = null,
        decimal? baseAmountMin = null, decimal? baseAmountMax = null, decimal? factorMin = null, decimal? factorMax = null, bool? isAutomaticallyCalculateEnabled = null,
        int? displayOrderMin = null, int? displayOrderMax = null, bool? isDeduction = null, bool? keepDueSameAsActual = null, bool? notIncludedInTotal = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

    /// <summary>
    /// Same filters as the list query, minus sorting and paging, so a page and its total count
    /// match when they are given the same arguments.
    /// </summary>
    Task<long> GetCountAsync(string filterText = null, Guid? payStructureId = null, Guid? payUnitId = null,
        decimal? baseAmountMin = null, decimal? baseAmountMax = null, decimal? factorMin = null, decimal? factorMax = null, bool? isAutomaticallyCalculateEnabled = null,
        int? displayOrderMin = null, int? displayOrderMax = null, bool? isDeduction = null, bool? keepDueSameAsActual = null, bool? notIncludedInTotal = null);
}
