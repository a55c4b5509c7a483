/*
 * Stores a tenant-scoped, fully audited follow-up status with a name, a pre-selected flag and a
 * DisplayOrder.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Follows;

public class FollowStatus : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Name { get; set; }

    public virtual bool IsPreSelected { get; set; }

    public virtual int DisplayOrder { get; set; }
}
