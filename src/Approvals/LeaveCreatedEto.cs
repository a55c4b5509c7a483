/*
 * Event payload for a new leave: tenant, applicant, number, type with its localized name, reason,
 * planned times, duration with a localized label, creator and an optional closing time.
 */
using System;

namespace Zaltavan.School.Approvals
{
    public class LeaveCreatedEto
    {
        public Guid? TenantId { get; set; }
        public Guid ApplicantId { get; set; }
        public string Number { get; set; }
        public LeaveType LeaveType { get; set; }
        public string LeaveTypeLocalizedName { get; set; }
        public string Reason { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
        public double Duration { get; set; }
        public string DurationLocalizedName { get; set; }
        public Guid? CreatorUserId { get; set; }
        public DateTime? ClosedTime { get; set; }
    }
}
