/*
 * Update input for a follow record; the next follow-up time, way and status are nullable, while
 * SourceType and RecordType bind as zero when omitted.
 */
using System;

namespace Zaltavan.School.Follows;

public class FollowUpdateDto
{
    public string Record { get; set; }
    public DateTime? NextFollowUpTime { get; set; }
    public string Source { get; set; }
    public int SourceType { get; set; }
    public int RecordType { get; set; }
    public Guid? FollowUpWayId { get; set; }
    public Guid? FollowStatusId { get; set; }
}
