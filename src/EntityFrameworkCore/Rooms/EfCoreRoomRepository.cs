/*
 * Queries Room rows paired with their Building. The id lookup, the paged list and the count all
 * start from a left join of the context's Rooms set to buildings. The list and count share
 * ApplyFilter, so a page and its total use the same conditions. The single-room lookup throws when
 * the id is absent instead of returning null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.Buildings;
using Zaltavan.School.Rooms;

namespace Zaltavan.School.EntityFrameworkCore.Rooms
{
    public class EfCoreRoomRepository : EfCoreRepository<SchoolDbContext, Room, Guid>, IRoomRepository
    {
        public EfCoreRoomRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }

        public virtual async Task<RoomWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
        {
            // Throws EntityNotFoundException carrying the Room type and the id when nothing
            // matches, so callers never receive null here.
            return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.Room.Id == id)
                ?? throw new EntityNotFoundException(typeof(Room), id);
        }

        public virtual async Task<List<RoomWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string name = null, string description = null,
            int? floorMin = null, int? floorMax = null, int? capacityMin = null, int? capacityMax = null, string state = null,
            RoomUsageType? usageType = null, Guid? oUId = null, Guid? buildingId = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
        {
            var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, name, description, floorMin, floorMax, capacityMin, capacityMax, state, usageType, oUId, buildingId);
            // The default order is Room.Name ascending. Custom sorting strings need the Room. or
            // Building. prefix, as in Room.Capacity desc, because rows are the wrapper type.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Room.Name" : sorting);
            return await query.PageBy(skipCount, maxResultCount).ToListAsync();
        }

        public virtual async Task<long> GetCountAsync(string filterText = null, string name = null, string description = null,
            int? floorMin = null, int? floorMax = null, int? capacityMin = null, int? capacityMax = null, string state = null,
            RoomUsageType? usageType = null, Guid? oUId = null, Guid? buildingId = null)
        {
            return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, name, description, floorMin, floorMax, capacityMin, capacityMax, state, usageType, oUId, buildingId).LongCountAsync();
        }

        protected virtual async Task<IQueryable<RoomWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
        {
            var dbContext = await GetDbContextAsync();
            // The join starts from dbContext.Rooms rather than GetQueryableAsync. DefaultIfEmpty
            // keeps rooms with no matching building, leaving Building null, so they still appear
            // in lists and counts.
            return from room in dbContext.Rooms
                   join building in dbContext.Set<Building>() on room.BuildingId equals building.Id into buildings
                   from building in buildings.DefaultIfEmpty()
                   select new RoomWithNavigationProperties { Room = room, Building = building };
        }

        protected virtual IQueryable<RoomWithNavigationProperties> ApplyFilter(IQueryable<RoomWithNavigationProperties> query, string filterText, string name, string description,
            int? floorMin, int? floorMax, int? capacityMin, int? capacityMax, string state, RoomUsageType? usageType, Guid? oUId, Guid? buildingId)
        {
            // filterText matches Name, Description or State. state is also a Contains match, so a
            // state of "open" keeps a room whose State is "reopened". Floor and capacity bounds
            // are inclusive, so a capacityMin of 20 and capacityMax of 30 keep rooms seating 20
            // through 30. usageType, oUId and buildingId are exact matches applied only when set.
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Room.Name.Contains(filterText) || e.Room.Description.Contains(filterText) || e.Room.State.Contains(filterText))
                .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Room.Name.Contains(name))
                .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Room.Description.Contains(description))
                .WhereIf(floorMin.HasValue, e => e.Room.Floor >= floorMin.Value)
                .WhereIf(floorMax.HasValue, e => e.Room.Floor <= floorMax.Value)
                .WhereIf(capacityMin.HasValue, e => e.Room.Capacity >= capacityMin.Value)
                .WhereIf(capacityMax.HasValue, e => e.Room.Capacity <= capacityMax.Value)
                .WhereIf(!string.IsNullOrWhiteSpace(state), e => e.Room.State.Contains(state))
                .WhereIf(usageType.HasValue, e => e.Room.UsageType == usageType)
                .WhereIf(oUId.HasValue, e => e.Room.OUId == oUId)
                .WhereIf(buildingId.HasValue, e => e.Room.BuildingId == buildingId);
        }
    }
}
