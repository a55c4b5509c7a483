/*
 * Returns a follow-up to callers. EntityDto<Guid> adds the Id, and CreationTime and CreatorId
 * expose audit values that Follow gets from FullAuditedAggregateRoot, while TenantId and the
 * soft-delete fields stay out.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Follows;

public class FollowDto : EntityDto<Guid>
{
    public string Record { get; set; }
    public DateTime FollowUpTime { get; set; }
    public DateTime? NextFollowUpTime { get; set; }
    public string Source { get; set; }
    public int SourceType { get; set; }
    public int RecordType { get; set; }
    public Guid? FollowUpWayId { get; set; }
    public Guid? FollowStatusId { get; set; }
    public Guid? StudentId { get; set; }
    public Guid? AppUserId { get; set; }
    public DateTime CreationTime { get; set; }
    public Guid? CreatorId { get; set; }
}
