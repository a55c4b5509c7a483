/*
 * Repository contract for pay items. It adds queries that join each item to its salary and pay
 * unit, filtered by free text, name, numeric ranges, display order and the two foreign keys.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Salaries;

public interface IPayItemRepository : IRepository<PayItem, Guid>
{
    Task<PayItemWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

    /// <summary>
    /// Every filter defaults to null, and paging defaults to skip 0 and take int.MaxValue, so a
    /// call with no arguments asks for all rows from the start.
    /// </summary>
    Task<List<PayItemWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string name = null, decimal? baseAmountMin = null, decimal? baseAmountMax = null, decimal? factorMin = null, decimal? factorMax = null,
        decimal? dueMin = null, decimal? dueMax = null, decimal? actualPaidMin = null, decimal? actualPaidMax = null, int? displayOrderMin = null, int? displayOrderMax = null,
        Guid? salaryId = null, Guid? payUnitId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

    /// <summary>
    /// Takes the list query's filters without sorting or paging, so both can be called with the
    /// same arguments to build a page and its total.
    /// </summary>
    Task<long> GetCountAsync(string filterText = null, string name = null, decimal? baseAmountMin = null, decimal? baseAmountMax = null, decimal? factorMin = null, decimal? factorMax = null,
        decimal? dueMin = null, decimal? dueMax = null, decimal? actualPaidMin = null, decimal? actualPaidMax = null, int? displayOrderMin = null, int? displayOrderMax = null,
        Guid? salaryId = null, Guid? payUnitId = null);
}
