/*
 * Carries one leave outward, with its Guid Id from EntityDto, its period and duration, reason,
 * leave and approval states, applicant and audit values. Every field is a plain value, so the DTO
 * holds no entity references.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Approvals
{
    public class LeaveDto : EntityDto<Guid>
    {
        public string Number { get; set; }
        public LeaveType LeaveType { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
        public DateTime? ClosedTime { get; set; }
        public double Duration { get; set; }
        public string Reason { get; set; }
        /// <summary>
        /// LeaveState takes LeaveStatus values. Under LeaveManager's overlap check, NotLeave,
        /// Leaved and Overdue still count as open.
        /// </summary>
        public LeaveStatus LeaveState { get; set; }
        public ApprovalStatus ApprovalState { get; set; }
        public Guid ApplicantId { get; set; }
        public DateTime CreationTime { get; set; }
        public Guid? CreatorId { get; set; }
    }
}
