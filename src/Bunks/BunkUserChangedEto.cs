/*
 * Event payload for a change of bunk occupant. It holds each occupant id, for user, student and
 * staff, next to its previous value, plus the time of the change.
 */
using System;

namespace Zaltavan.School.Bunks
{
    public class BunkUserChangedEto
    {
        public Guid? TenantId { get; set; }
        public Guid BunkId { get; set; }
        public Guid RoomId { get; set; }
        public Guid? UserId { get; set; }
        /// <summary>
        /// Each Previous value pairs with the current one above it, and both may be null.
        /// </summary>
        public Guid? PreviousUserId { get; set; }
        public Guid? StudentId { get; set; }
        public Guid? PreviousStudentId { get; set; }
        public Guid? StaffId { get; set; }
        public Guid? PreviousStaffId { get; set; }
        public DateTime ChangedTime { get; set; }
    }
}
