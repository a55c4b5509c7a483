/*
 * Follow persistence beyond the generic ABP repository: a by-id read and a filtered list, both
 * returning follows joined with their related entities, plus a count over the same filters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Follows;

public interface IFollowRepository : IRepository<Follow, Guid>
{
    Task<FollowWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

    /// <summary>
    /// With the defaults, skip 0 and take int.MaxValue, there is no cap on rows; for a page of 10
    /// starting at the 21st row, pass skipCount 20 and maxResultCount 10.
    /// </summary>
    Task<List<FollowWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string record = null, DateTime? followUpTimeMin = null, DateTime? followUpTimeMax = null,
        DateTime? nextFollowUpTimeMin = null, DateTime? nextFollowUpTimeMax = null, string source = null, int? sourceType = null, int? recordType = null,
        Guid? followUpWayId = null, Guid? followStatusId = null, Guid? studentId = null, Guid? appUserId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

    /// <summary>
    /// Takes the list's filters without sorting or paging, so a paged response can pair one page
    /// with the total count for the same filters.
    /// </summary>
    Task<long> GetCountAsync(string filterText = null, string record = null, DateTime? followUpTimeMin = null, DateTime? followUpTimeMax = null,
        DateTime? nextFollowUpTimeMin = null, DateTime? nextFollowUpTimeMax = null, string source = null, int? sourceType = null, int? recordType = null,
        Guid? followUpWayId = null, Guid? followStatusId = null, Guid? studentId = null, Guid? appUserId = null);
}
