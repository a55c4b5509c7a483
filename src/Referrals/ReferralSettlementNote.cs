/*
 * Persisted free-text note attached to a referral settlement, scoped to a tenant and
 * soft-deletable through full auditing.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Referrals;

public class ReferralSettlementNote : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Note { get; set; }

    public virtual Guid? ReferralSettlementId { get; set; }
}
