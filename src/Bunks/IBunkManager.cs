/*
 * Contract that BunkManager implements: a duplicate check, a user-assignment check, and bulk
 * creation of a room's bunks.
 */
using System;
using System.Threading.Tasks;

namespace Zaltavan.School.Bunks
{
    public interface IBunkManager
    {
        Task<bool> IsExistingAsync(Guid? tenantId, string number, string name, Guid roomId);

        Task<bool> IsUserAssignedAsync(Guid? tenantId, Guid userId);

        /// <summary>
        /// Capacity gives the number of bunks created, numbered from 1.
        /// </summary>
        Task BatchCreateBunksAsync(Guid? tenantId, string roomName, Guid roomId, int capacity);
    }
}
