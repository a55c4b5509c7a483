/*
 * Repository for bunks. It adds reads that return each bunk together with its room, and a count
 * that takes the same filters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;
using Zaltavan.School.Rooms;

namespace Zaltavan.School.Bunks
{
    public interface IBunkRepository : IRepository<Bunk, Guid>
    {
        /// <summary>
        /// Returns the bunk joined with its Room for one id.
        /// </summary>
        Task<BunkWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

        /// <summary>
        /// Every filter defaults to null, with the check-in and check-out times taken as Min and
        /// Max bounds. Paging defaults to skipCount 0 and maxResultCount int.MaxValue, which asks
        /// for the whole list.
        /// </summary>
        Task<List<BunkWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string number = null, string name = null,
            string description = null, Guid? userId = null, Guid? studentId = null, Guid? staffId = null, BunkStatus? state = null,
            DateTime? checkinTimeMin = null, DateTime? checkinTimeMax = null, DateTime? checkoutTimeMin = null, DateTime? checkoutTimeMax = null,
            Guid? roomId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

        /// <summary>
        /// Takes the same filters as the list read but no sorting or paging, so a page and its
        /// total can be requested with matching arguments.
        /// </summary>
        Task<long> GetCountAsync(string filterText = null, string number = null, string name = null,
            string description = null, Guid? userId = null, Guid? studentId = null, Guid? staffId = null, BunkStatus? state = null,
            DateTime? checkinTimeMin = null, DateTime? checkinTimeMax = null, DateTime? checkoutTimeMin = null, DateTime? checkoutTimeMax = null,
            Guid? roomId = null);
    }
}
