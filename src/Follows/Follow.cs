/*
 * Defines the stored follow-up record, which ties a free-text Record and follow-up times to an
 * optional student, user, follow-up way and status. As a FullAuditedAggregateRoot it carries
 * creation, modification and soft-deletion audit fields, and IMultiTenant lets ABP filter it by
 * TenantId.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Follows;

public class Follow : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Record { get; set; }

    public virtual DateTime FollowUpTime { get; set; }

    public virtual DateTime? NextFollowUpTime { get; set; }

    public virtual string Source { get; set; }

    public virtual int SourceType { get; set; }

    public virtual int RecordType { get; set; }

    public virtual Guid? FollowUpWayId { get; set; }

    public virtual Guid? FollowStatusId { get; set; }

    public virtual Guid? StudentId { get; set; }

    public virtual Guid? AppUserId { get; set; }
}
