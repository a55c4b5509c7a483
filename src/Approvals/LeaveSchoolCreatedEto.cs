/*
 * Event payload for a newly created leave-school record. It carries tenant, student and user ids,
 * the serial number, the leave kind with its localized name, reason, checkout time, the five
 * switches, and the creator and creation time.
 */
using System;

namespace Zaltavan.School.Approvals
{
    public class LeaveSchoolCreatedEto
    {
        public Guid? TenantId { get; set; }
        public Guid StudentId { get; set; }
        /// <summary>
        /// UserId is nullable while StudentId is not, so the event can describe a student who has
        /// no linked user.
        /// </summary>
        public Guid? UserId { get; set; }
        public string Number { get; set; }
        public LeaveSchoolType LeaveSchoolType { get; set; }
        public string LeaveTypeLocalizedName { get; set; }
        public string Reason { get; set; }
        public DateTime CheckoutTime { get; set; }
        public bool IsSetLoginUserInactive { get; set; }
        public bool IsSetStudentInactive { get; set; }
        /// <summary>
        /// The create and update inputs call this switch IsCloseUserSubscription.
        /// </summary>
        public bool IsCloseSubscription { get; set; }
        public bool IsSendSmsToApplicantParents { get; set; }
        public bool IsSendSmsToApplicant { get; set; }
        public Guid? CreatorUserId { get; set; }
        public DateTime CreationTime { get; set; }
    }
}
