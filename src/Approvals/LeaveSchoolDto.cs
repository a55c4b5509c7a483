/*
 * Outward view of a leave-school record, with its Guid Id from EntityDto. It repeats the entity's
 * own fields except TenantId, and adds CreationTime and CreatorId from auditing.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Approvals
{
    public class LeaveSchoolDto : EntityDto<Guid>
    {
        public string Number { get; set; }
        public LeaveSchoolType LeaveSchoolType { get; set; }
        public DateTime CheckoutTime { get; set; }
        /// <summary>
        /// Holds the ApprovalStatus value of the record at the time it was read.
        /// </summary>
        public ApprovalStatus ApprovalState { get; set; }
        public string Reason { get; set; }
        public string Remark { get; set; }
        public string CheckCode { get; set; }
        public Guid StudentId { get; set; }
        public DateTime CreationTime { get; set; }
        public Guid? CreatorId { get; set; }
    }
}
