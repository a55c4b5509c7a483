/*
 * Reads bunks from the school database, each paired with its room through a left join, for single
 * lookup, filtered paged lists and counts. A shared query builder produces the joined rows and a
 * shared filter narrows them by text, person ids, state, inclusive check-in and check-out ranges
 * and the room. Every filter reads the bunk's own columns; the joined room is carried along for
 * display and for sorting. Lists default to ascending Number order.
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
using Zaltavan.School.Bunks;
using Zaltavan.School.Rooms;

namespace Zaltavan.School.EntityFrameworkCore.Bunks
{
    /// <summary>
    /// Adds joined and filtered reads for Bunk to the generic repository supplied by the base
    /// class.
    /// </summary>
    public class EfCoreBunkRepository : EfCoreRepository<SchoolDbContext, Bunk, Guid>, IBunkRepository
    {
        public EfCoreBunkRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }

        public virtual async Task<BunkWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
        {
            // Looks the bunk up by its own id. A missing bunk raises EntityNotFoundException for
            // Bunk and that id instead of returning null.
            return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.Bunk.Id == id)
                ?? throw new EntityNotFoundException(typeof(Bunk), id);
        }

        public virtual async Task<List<BunkWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string number = null, string name = null,
            string description = null, Guid? userId = null, Guid? studentId = null, Guid? staffId = null, BunkStatus? state = null,
            DateTime? checkinTimeMin = null, DateTime? checkinTimeMax = null, DateTime? checkoutTimeMin = null, DateTime? checkoutTimeMax = null,
            Guid? roomId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
        {
            var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, number, name, description, userId, studentId, staffId, state,
                checkinTimeMin, checkinTimeMax, checkoutTimeMin, checkoutTimeMax, roomId);
            // Paths resolve against the wrapper, so a caller can sort by the room with a string
            // such as "Room.Name". Without a sort string, the default "Bunk.Number" orders by bunk
            // number as text, ascending.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Bunk.Number" : sorting);
            // Paging applies after sorting: skipCount 8 with maxResultCount 4 gives the ninth to
            // twelfth bunks.
            return await query.PageBy(skipCount, maxResultCount).ToListAsync();
        }

        public virtual async Task<long> GetCountAsync(string filterText = null, string number = null, string name = null,
            string description = null, Guid? userId = null, Guid? studentId = null, Guid? staffId = null, BunkStatus? state = null,
            DateTime? checkinTimeMin = null, DateTime? checkinTimeMax = null, DateTime? checkoutTimeMin = null, DateTime? checkoutTimeMax = null,
            Guid? roomId = null)
        {
            // This runs the thirteen criteria through the same filter as the list and counts the
            // rows without ordering or paging.
            return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, number, name, description, userId, studentId, staffId, state,
                checkinTimeMin, checkinTimeMax, checkoutTimeMin, checkoutTimeMax, roomId).LongCountAsync();
        }

        protected virtual async Task<IQueryable<BunkWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
        {
            var dbContext = await GetDbContextAsync();
            // RoomId is matched against the room's Id. DefaultIfEmpty keeps a bunk whose RoomId
            // finds no room, with Room set to null.
            return from bunk in dbContext.Bunks
                   join room in dbContext.Rooms on bunk.RoomId equals room.Id into rooms
                   from room in rooms.DefaultIfEmpty()
                   select new BunkWithNavigationProperties { Bunk = bunk, Room = room };
        }

        protected virtual IQueryable<BunkWithNavigationProperties> ApplyFilter(IQueryable<BunkWithNavigationProperties> query, string filterText, string number, string name,
            string description, Guid? userId, Guid? studentId, Guid? staffId, BunkStatus? state,
            DateTime? checkinTimeMin, DateTime? checkinTimeMax, DateTime? checkoutTimeMin, DateTime? checkoutTimeMax, Guid? roomId)
        {
            // Conditions join with AND and are added only for the arguments given. The filterText
            // condition passes if Number, Name or Description contains it. userId, studentId and
            // staffId are separate columns, so giving two of them keeps only bunks holding both
            // values. The check-in and check-out bounds are inclusive, and a minimum later than
            // its maximum leaves no rows.
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Bunk.Number.Contains(filterText) || e.Bunk.Name.Contains(filterText) || e.Bunk.Description.Contains(filterText))
                .WhereIf(!string.IsNullOrWhiteSpace(number), e => e.Bunk.Number.Contains(number))
                .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Bunk.Name.Contains(name))
                .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Bunk.Description.Contains(description))
                .WhereIf(userId.HasValue, e => e.Bunk.UserId == userId)
                .WhereIf(studentId.HasValue, e => e.Bunk.StudentId == studentId)
                .WhereIf(staffId.HasValue, e => e.Bunk.StaffId == staffId)
                .WhereIf(state.HasValue, e => e.Bunk.State == state)
                .WhereIf(checkinTimeMin.HasValue, e => e.Bunk.CheckinTime >= checkinTimeMin.Value)
                .WhereIf(checkinTimeMax.HasValue, e => e.Bunk.CheckinTime <= checkinTimeMax.Value)
                .WhereIf(checkoutTimeMin.HasValue, e => e.Bunk.CheckoutTime >= checkoutTimeMin.Value)
                .WhereIf(checkoutTimeMax.HasValue, e => e.Bunk.CheckoutTime <= checkoutTimeMax.Value)
                .WhereIf(roomId.HasValue, e => e.Bunk.RoomId == roomId);
        }
    }
}
