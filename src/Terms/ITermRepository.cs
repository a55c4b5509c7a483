/*
 * Term repository that adds reads returning each term together with its measure unit, and a count
 * taking the same filters as the list, so a caller can page the list and report its total.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Terms;

public interface ITermRepository : IRepository<Term, Guid>
{
    Task<TermWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

    /// <summary>
    /// Every filter defaults to null and paging defaults to skip 0 and take int.MaxValue, so a call
    /// with no arguments requests all terms.
    /// </summary>
    Task<List<TermWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string name = null, string displayName = null,
        string description = null, string code = null, int? periodMin = null, int? periodMax = null, string termType = null,
        int? displayOrderMin = null, int? displayOrderMax = null, Guid? termMeasureUnitId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

    Task<long> GetCountAsync(string filterText = null, string name = null, string displayName = null,
        string description = null, string code = null, int? periodMin = null, int? periodMax = null, string termType = null,
        int? displayOrderMin = null, int? displayOrderMax = null, Guid? termMeasureUnitId = null);
}
