/*
 * Tenant-owned entity for a pay unit, holding names, a PayUnitType and an optional category link.
 * It declares no constructor, so every property is set after creation.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Salaries;

public class PayUnit : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Name { get; set; }

    public virtual string Alias { get; set; }

    public virtual string DisplayName { get; set; }

    public virtual PayUnitType PayUnitType { get; set; }

    public virtual Guid? PayUnitCategoryId { get; set; }
}
