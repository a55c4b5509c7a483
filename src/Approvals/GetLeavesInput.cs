/*
 * Paged and sorted filter for leaves, with Min and Max pairs for begin, end and closed times and
 * for duration; each field matches an ILeaveRepository parameter by name.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Approvals
{
    public class GetLeavesInput : PagedAndSortedResultRequestDto
    {
        public string FilterText { get; set; }
        public string Number { get; set; }
        public LeaveType? LeaveType { get; set; }
        public DateTime? BeginTimeMin { get; set; }
        public DateTime? BeginTimeMax { get; set; }
        public DateTime? EndTimeMin { get; set; }
        public DateTime? EndTimeMax { get; set; }
        public DateTime? ClosedTimeMin { get; set; }
        public DateTime? ClosedTimeMax { get; set; }
        /// <summary>
        /// The duration bounds are doubles to match Leave.Duration.
        /// </summary>
        public double? DurationMin { get; set; }
        public double? DurationMax { get; set; }
        public string Reason { get; set; }
        public LeaveStatus? LeaveState { get; set; }
        public ApprovalStatus? ApprovalState { get; set; }
        public Guid? ApplicantId { get; set; }
    }
}
