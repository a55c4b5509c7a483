/*
 * Repository contract for rooms with building-joined reads. The list and count methods share the
 * same filters, so one input yields both a page and its total. Filters default to null, and paging
 * defaults to skipping no rows and returning up to int.MaxValue rows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Rooms
{
    public interface IRoomRepository : IRepository<Room, Guid>
    {
        Task<RoomWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

        Task<List<RoomWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string name = null, string description = null,
            int? floorMin = null, int? floorMax = null, int? capacityMin = null, int? capacityMax = null, string state = null,
            RoomUsageType? usageType = null, Guid? oUId = null, Guid? buildingId = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

        Task<long> GetCountAsync(string filterText = null, string name = null, string description = null,
            int? floorMin = null, int? floorMax = null, int? capacityMin = null, int? capacityMax = null, string state = null,
            RoomUsageType? usageType = null, Guid? oUId = null, Guid? buildingId = null);
    }
}
