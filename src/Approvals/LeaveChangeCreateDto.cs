/*
 * Create input with every LeaveChange field; OperatorUserId may be null, as it may on the entity.
 */
using System;

namespace Zaltavan.School.Approvals
{
    public class LeaveChangeCreateDto
    {
        public LeaveStatus LeaveState { get; set; }
        public LeaveChangeReason LeaveChangeReason { get; set; }
        public DateTime ChangeTime { get; set; }
        public Guid? OperatorUserId { get; set; }
        public Guid LeaveId { get; set; }
    }
}
