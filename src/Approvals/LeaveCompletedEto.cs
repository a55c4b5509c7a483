/*
 * Event payload for a finished leave: its id and tenant, applicant, number, type, reason, planned
 * times, due and actual duration, the operator and the completion time. The localized type and
 * duration names travel as ready-made text.
 */
using System;

namespace Zaltavan.School.Approvals
{
    public class LeaveCompletedEto
    {
        public Guid LeaveId { get; set; }
        public Guid? TenantId { get; set; }
        public Guid ApplicantId { get; set; }
        public string Number { get; set; }
        public LeaveType LeaveType { get; set; }
        public string LeaveTypeLocalizedName { get; set; }
        public string Reason { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
        public double DueDuration { get; set; }
        public double ActualDuration { get; set; }
        public string ActualDurationLocalizedName { get; set; }
        public Guid? OperatorUserId { get; set; }
        public DateTime CompletedTime { get; set; }
    }
}
