/*
 * Defines the tenant-scoped, fully audited class category that a class can point to through
 * ClassCategoryId.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Classes;

public class ClassCategory : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Name { get; set; }

    public virtual string DisplayName { get; set; }

    public virtual string Description { get; set; }

    public virtual int DisplayOrder { get; set; }
}
