/*
 * Audited, soft-deletable, tenant-scoped building with name, description, storey count, location,
 * free-text state and usage type, and an optional OUId.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Buildings
{
    public class Building : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }

        public virtual string Name { get; set; }

        public virtual string Description { get; set; }

        /// <summary>
        /// Storey is a plain int with no range enforced here.
        /// </summary>
        public virtual int Storey { get; set; }

        public virtual string Location { get; set; }

        /// <summary>
        /// State is a free string here, not an enum as it is for bunks.
        /// </summary>
        public virtual string State { get; set; }

        public virtual string UsageType { get; set; }

        public virtual Guid? OUId { get; set; }
    }
}
