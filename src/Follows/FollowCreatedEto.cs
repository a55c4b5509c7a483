/*
 * Holds data about a created follow-up, with tenant and status names alongside ids, plus an SMS
 * flag matching FollowCreateDto's.
 */
using System;

namespace Zaltavan.School.Follows;

public class FollowCreatedEto
{
    public Guid? TenantId { get; set; }
    public string TenantName { get; set; }
    public Guid? StudentId { get; set; }
    public Guid? AppUserId { get; set; }
    public string Record { get; set; }
    public string FollowStatusName { get; set; }
    public bool IsSendSmsToParents { get; set; }
    public Guid? CreatorId { get; set; }
}
