/*
 * Repository for term measure units that adds a filtered list and a count taking the same optional
 * filters, so a caller can fetch one page and report the total.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Terms;

public interface ITermMeasureUnitRepository : IRepository<TermMeasureUnit, Guid>
{
    /// <summary>
    /// With the defaults maxResultCount int.MaxValue and skipCount 0, a call without paging
    /// arguments asks for every matching row.
    /// </summary>
    Task<List<TermMeasureUnit>> GetListAsync(string filterText = null, string name = null, string displayName = null, string description = null,
        int? displayOrderMin = null, int? displayOrderMax = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

    Task<long> GetCountAsync(string filterText = null, string name = null, string displayName = null, string description = null,
        int? displayOrderMin = null, int? displayOrderMax = null);
}
