/*
 * LeaveChange as returned to callers: the id plus its five fields, without tenant or audit data.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Approvals
{
    public class LeaveChangeDto : EntityDto<Guid>
    {
        public LeaveStatus LeaveState { get; set; }
        public LeaveChangeReason LeaveChangeReason { get; set; }
        public DateTime ChangeTime { get; set; }
        public Guid? OperatorUserId { get; set; }
        public Guid LeaveId { get; set; }
    }
}
