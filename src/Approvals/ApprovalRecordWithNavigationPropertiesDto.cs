/*
 * Outbound form of the record-and-Approver pairing, with an extra IdentityUserDto slot for a user.
 */
using Volo.Abp.Identity;

namespace Zaltavan.School.Approvals
{
    public class ApprovalRecordWithNavigationPropertiesDto
    {
        public ApprovalRecordDto ApprovalRecord { get; set; }
        public ApproverDto Approver { get; set; }
        public IdentityUserDto AppUser { get; set; }
    }
}
