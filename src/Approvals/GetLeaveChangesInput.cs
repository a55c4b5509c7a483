/*
 * Paged and sorted filter for leave changes; its fields, including the ChangeTime Min and Max
 * pair, match ILeaveChangeRepository's list and count parameters by name.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Approvals
{
    public class GetLeaveChangesInput : PagedAndSortedResultRequestDto
    {
        public string FilterText { get; set; }
        public LeaveStatus? LeaveState { get; set; }
        public LeaveChangeReason? LeaveChangeReason { get; set; }
        public DateTime? ChangeTimeMin { get; set; }
        public DateTime? ChangeTimeMax { get; set; }
        public Guid? LeaveId { get; set; }
    }
}
