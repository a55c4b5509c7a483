/*
 * Audited, soft-deletable, tenant-scoped bunk inside a room. It records a BunkStatus state and
 * optional check-in and check-out times, and can point to one user, student or staff member.
 * BunkManager creates bunks in bulk for a room and checks for duplicates and user assignments.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;
using Zaltavan.School.Rooms;

namespace Zaltavan.School.Bunks
{
    public class Bunk : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }

        public virtual string Number { get; set; }

        public virtual string Name { get; set; }

        public virtual string Description { get; set; }

        /// <summary>
        /// The user, student and staff ids are separately nullable, so a vacant bunk leaves all
        /// three null.
        /// </summary>
        public virtual Guid? UserId { get; set; }

        public virtual Guid? StudentId { get; set; }

        public virtual Guid? StaffId { get; set; }

        public virtual BunkStatus State { get; set; }

        public virtual DateTime? CheckinTime { get; set; }

        public virtual DateTime? CheckoutTime { get; set; }

        /// <summary>
        /// Not nullable: every bunk belongs to a room.
        /// </summary>
        public virtual Guid RoomId { get; set; }
    }
}
