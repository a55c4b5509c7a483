/*
 * Carries new values for a room; Name stays required.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zaltavan.School.Rooms
{
    public class RoomUpdateDto
    {
        [Required]
        public string Name { get; set; }
        public string Description { get; set; }
        public int Floor { get; set; }
        public int Capacity { get; set; }
        public string State { get; set; }
        public RoomUsageType UsageType { get; set; }
        public Guid? OUId { get; set; }
        public Guid? BuildingId { get; set; }
        /// <summary>
        /// A request flag that the Room entity does not store, like the batch flag on the create
        /// input.
        /// </summary>
        public bool RecreateBunksInBulk { get; set; }
    }
}
