/*
 * Persisted room, scoped to a tenant and soft-deletable, with floor, capacity, a free-text state,
 * a usage type and optional OUId and building links.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Rooms
{
    public class Room : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }

        public virtual string Name { get; set; }

        public virtual string Description { get; set; }

        public virtual int Floor { get; set; }

        public virtual int Capacity { get; set; }

        public virtual string State { get; set; }

        public virtual RoomUsageType UsageType { get; set; }

        public virtual Guid? OUId { get; set; }

        public virtual Guid? BuildingId { get; set; }
    }
}
