/*
 * Persisted record of one payout against a referral, scoped to a tenant and soft-deletable through
 * full auditing.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;
using Zaltavan.FM.Payments;

namespace Zaltavan.School.Referrals;

public class ReferralSettlement : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    /// <summary>
    /// ReferralSettlementManager reads these numbers, deleted rows included, to pick the next one
    /// for the same tenant.
    /// </summary>
    public virtual string SettlementNumber { get; set; }

    public virtual decimal? SettlementAmount { get; set; }

    /// <summary>
    /// When the cumulative paid total is summed, this is subtracted from SettlementAmount, with
    /// each null read as 0.
    /// </summary>
    public virtual decimal? RefundedAmount { get; set; }

    public virtual PaymentStatus PaymentState { get; set; }

    public virtual Guid? PaymentMethodId { get; set; }

    public virtual DateTime? PaidTime { get; set; }

    public virtual string Description { get; set; }

    public virtual Guid? ReferralId { get; set; }
}
