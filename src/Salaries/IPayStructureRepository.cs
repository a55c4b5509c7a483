/*
 * Repository contract for pay structures, adding a paged list and a count filtered by free text,
 * name, display name, alias, description and a display-order range.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Salaries;

public interface IPayStructureRepository : IRepository<PayStructure, Guid>
{
    Task<List<PayStructure>> GetListAsync(string filterText = null, string name = null, string displayName = null, string alias = null, string description = null,
        int? displayOrderMin = null, int? displayOrderMax = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

    /// <summary>
    /// Takes the list query's filters without sorting or paging, giving the total that goes with a
    /// page.
    /// </summary>
    Task<long> GetCountAsync(string filterText = null, string name = null, string displayName = null, string alias = null, string description = null,
        int? displayOrderMin = null, int? displayOrderMax = null);
}
