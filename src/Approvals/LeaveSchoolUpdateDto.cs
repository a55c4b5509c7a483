/*
 * Input for updating a leave-school record. It has the same shape as the create input, including
 * the approver list and the five action switches.
 */
using System;
using System.Collections.Generic;

namespace Zaltavan.School.Approvals
{
    public class LeaveSchoolUpdateDto
    {
        public LeaveSchoolType LeaveSchoolType { get; set; }
        public DateTime CheckoutTime { get; set; }
        public string Reason { get; set; }
        public string Remark { get; set; }
        public Guid StudentId { get; set; }
        /// <summary>
        /// Initialized to an empty list, so an omitted approver list arrives empty, not null.
        /// </summary>
        public List<Guid> ApproverUserIds { get; set; } = new();
        public bool IsSetLoginUserInactive { get; set; }
        public bool IsSetStudentInactive { get; set; }
        /// <summary>
        /// The events name this switch IsCloseSubscription.
        /// </summary>
        public bool IsCloseUserSubscription { get; set; }
        public bool IsSendSmsToApplicantParents { get; set; }
        public bool IsSendSmsToApplicant { get; set; }
    }
}
