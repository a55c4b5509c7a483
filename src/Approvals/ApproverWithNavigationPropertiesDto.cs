/*
 * Outbound form of ApproverWithNavigationProperties, with DTOs in place of both entities.
 */
using Volo.Abp.Identity;

namespace Zaltavan.School.Approvals
{
    public class ApproverWithNavigationPropertiesDto
    {
        public ApproverDto Approver { get; set; }
        public IdentityUserDto AppUser { get; set; }
    }
}
