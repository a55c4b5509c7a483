/*
 * Holds a tenant-scoped, fully audited entity that pairs a display name with an integer value;
 * AgeManager creates and updates it.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Ages
{
    public class Age : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }

        public virtual string Name { get; set; }

        public virtual int Value { get; set; }

        protected Age()
        {
        }

        /// <summary>
        /// The caller supplies the id; AgeManager passes one it has just generated.
        /// </summary>
        public Age(Guid id, string name, int value) : base(id)
        {
            Name = name;
            Value = value;
        }
    }
}
