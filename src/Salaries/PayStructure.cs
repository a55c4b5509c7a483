/*
 * Tenant-owned entity for a named pay structure, holding display text, a display order and a
 * collection of pay unit lines.
 */
using System;
using System.Collections.Generic;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Salaries;

public class PayStructure : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Name { get; set; }

    public virtual string DisplayName { get; set; }

    public virtual string Alias { get; set; }

    public virtual string Description { get; set; }

    public virtual int DisplayOrder { get; set; }

    /// <summary>
    /// The structure's lines. PayStructureManager sums matching rows through their repository, not
    /// through this collection.
    /// </summary>
    public virtual ICollection<PayStructurePayUnit> PayStructurePayUnits { get; set; }

    public PayStructure()
    {
    }

    /// <summary>
    /// Leaves TenantId and the line collection unset.
    /// </summary>
    public PayStructure(Guid id, string name, string displayName, string alias, string description, int displayOrder) : base(id)
    {
        Name = name;
        DisplayName = displayName;
        Alias = alias;
        Description = description;
        DisplayOrder = displayOrder;
    }
}
