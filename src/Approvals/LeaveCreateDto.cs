/*
 * Input for one leave; ApproverUserIds starts as an empty list, not null.
 */
using System;
using System.Collections.Generic;

namespace Zaltavan.School.Approvals
{
    public class LeaveCreateDto
    {
        public LeaveType LeaveType { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Reason { get; set; }
        public Guid ApplicantId { get; set; }
        public List<Guid> ApproverUserIds { get; set; } = new();
    }
}
