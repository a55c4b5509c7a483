/*
 * Persisted reward-point entry of one user, scoped to a tenant and soft-deletable, with an
 * activation moment, an optional expiry and the balance after the entry. It also supplies the
 * activation rule as an expression, so a LINQ provider can translate it into a query.
 */
using System;
using System.Linq.Expressions;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.RewardPoints;

public class RewardPointsHistory : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual Guid? AppUserId { get; set; }

    public virtual int Points { get; set; }

    /// <summary>
    /// Null when the entry was added with a future activation, because no balance is known at that
    /// point.
    /// </summary>
    public virtual int? PointsBalance { get; set; }

    public virtual decimal UsedAmount { get; set; }

    public virtual string Message { get; set; }

    public virtual DateTime CreatedOnTime { get; set; }

    public virtual DateTime? EndDate { get; set; }

    public virtual int? ValidPoints { get; set; }

    public virtual Guid? RelatedOrderId { get; set; }

    public virtual RewardPointType RewardPointType { get; set; }

    // Points count towards the balance from their activation time until they expire.
    public static Expression<Func<RewardPointsHistory, bool>> IsActiveAt(DateTime now) => e => e.CreatedOnTime <= now && (e.EndDate == null || e.EndDate > now);
}
