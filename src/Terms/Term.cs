/*
 * Full-audited, multi-tenant term aggregate. It refers to its measure unit only through the
 * nullable TermMeasureUnitId and holds no navigation property, so pairing the two is done outside
 * it, as in TermWithNavigationProperties.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Terms;

public class Term : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Name { get; set; }

    public virtual string DisplayName { get; set; }

    public virtual string Description { get; set; }

    public virtual string Code { get; set; }

    public virtual int Period { get; set; }

    public virtual string TermType { get; set; }

    public virtual int DisplayOrder { get; set; }

    public virtual Guid? TermMeasureUnitId { get; set; }
}
