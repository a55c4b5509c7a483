/*
 * Input for creating leaves for several applicants at once, sharing type, times, reason and
 * approvers; both lists start empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace Zaltavan.School.Approvals
{
    public class LeaveBulkCreateDto
    {
        public LeaveType LeaveType { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Reason { get; set; }
        public List<Guid> ApplicantIds { get; set; } = new();
        public List<Guid> ApproverUserIds { get; set; } = new();
    }
}
