/*
 * Repository contract for pay units. It adds queries that return each unit with its category,
 * filtered by free text, name, alias, display name, PayUnitType and category id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Salaries;

public interface IPayUnitRepository : IRepository<PayUnit, Guid>
{
    Task<PayUnitWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

    Task<List<PayUnitWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string name = null, string alias = null, string displayName = null,
        PayUnitType? payUnitType = null, Guid? payUnitCategoryId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

    /// <summary>
    /// Mirrors the list filters without sorting or paging, so counts match pages built from the
    /// same arguments.
    /// </summary>
    Task<long> GetCountAsync(string filterText = null, string name = null, string alias = null, string displayName = null,
        PayUnitType? payUnitType = null, Guid? payUnitCategoryId = null);
}
