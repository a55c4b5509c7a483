/*
 * Tenant-scoped, soft-deletable referral with a key result, initial, current and target progress
 * values, settlement figures, and optional links to a referrer, student, user and category.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Referrals;

public class Referral : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string KeyResult { get; set; }

    public virtual decimal ProgressInitialValue { get; set; }

    public virtual decimal ProgressCurrentValue { get; set; }

    public virtual decimal ProgressTargetValue { get; set; }

    public virtual int ProgressState { get; set; }

    public virtual decimal Proportion { get; set; }

    public virtual int Point { get; set; }

    public virtual decimal BasicAmount { get; set; }

    /// <summary>
    /// All four link ids are nullable Guids, so a referral can be stored without a referrer,
    /// student, user or category.
    /// </summary>
    public virtual Guid? ReferrerId { get; set; }

    public virtual string ReferralName { get; set; }

    /// <summary>
    /// This is non-nullable here but nullable in GetReferralsInput, so every stored referral has a
    /// type while a query can leave the type unset.
    /// </summary>
    public virtual ReferralType ReferralType { get; set; }

    public virtual int SettlementState { get; set; }

    public virtual Guid? StudentId { get; set; }

    public virtual Guid? AppUserId { get; set; }

    public virtual Guid? ReferralCategoryId { get; set; }
}
