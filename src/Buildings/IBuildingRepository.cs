/*
 * Repository for buildings. It adds a filtered list and a matching count to the generic ABP
 * repository.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Buildings
{
    public interface IBuildingRepository : IRepository<Building, Guid>
    {
        /// <summary>
        /// Filters default to null. Paging defaults to skipCount 0 and maxResultCount int.MaxValue,
        /// which requests the whole list.
        /// </summary>
        Task<List<Building>> GetListAsync(string filterText = null, string name = null, string description = null, int? storeyMin = null, int? storeyMax = null,
            string location = null, string state = null, string usageType = null, Guid? oUId = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

        /// <summary>
        /// Takes the same filters as the list but no sorting or paging, for computing the total.
        /// </summary>
        Task<long> GetCountAsync(string filterText = null, string name = null, string description = null, int? storeyMin = null, int? storeyMax = null,
            string location = null, string state = null, string usageType = null, Guid? oUId = null);
    }
}
