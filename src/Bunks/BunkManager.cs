/*
 * Domain service for bunks. It finds duplicate bunks in a room, tells whether a user already holds
 * any bunk, and fills a new room with numbered vacant bunks. Each method takes the tenant id and
 * filters on it explicitly.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Services;
using Zaltavan.School.Rooms;

namespace Zaltavan.School.Bunks
{
    public class BunkManager : DomainService, IBunkManager
    {
        protected IBunkRepository _bunkRepository;

        public BunkManager(IBunkRepository bunkRepository)
        {
            _bunkRepository = bunkRepository;
        }

        /// <summary>
        /// All four values must match for a hit: a bunk with the same Number but a different Name
        /// in the same room is not a duplicate. Soft-deleted bunks are ignored by the default
        /// filter.
        /// </summary>
        public virtual async Task<bool> IsExistingAsync(Guid? tenantId, string number, string name, Guid roomId)
        {
            return await (await _bunkRepository.GetQueryableAsync())
                .AnyAsync(x => x.TenantId == tenantId && x.RoomId == roomId && x.Number == number && x.Name == name);
        }

        /// <summary>
        /// Looks across every room of the tenant and every state, so any bunk still holding the
        /// user counts.
        /// </summary>
        public virtual async Task<bool> IsUserAssignedAsync(Guid? tenantId, Guid userId)
        {
            return await (await _bunkRepository.GetQueryableAsync())
                .AnyAsync(x => x.TenantId == tenantId && x.UserId == userId);
        }

        public virtual async Task BatchCreateBunksAsync(Guid? tenantId, string roomName, Guid roomId, int capacity)
        {
            // Range(1, capacity) numbers the bunks from 1. With roomName "A101" and capacity 3,
            // this gives numbers "1", "2" and "3" and names "A101-1" to "A101-3". A capacity of 0
            // yields no bunks, and a negative one throws ArgumentOutOfRangeException.
            var bunks = Enumerable.Range(1, capacity).Select(i => new Bunk
            {
                TenantId = tenantId,
                RoomId = roomId,
                Number = i.ToString(),
                Name = $"{roomName}-{i}",
                State = BunkStatus.Vacant
            });

            // The lazy sequence is enumerated here, and autoSave writes the bunks immediately
            // instead of waiting for the unit of work.
            await _bunkRepository.InsertManyAsync(bunks, autoSave: true);
        }
    }
}
