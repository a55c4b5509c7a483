/*
 * Pairs an Approver row with an IdentityUser, for queries that load the approving user.
 */
using Volo.Abp.Identity;

namespace Zaltavan.School.Approvals
{
    public class ApproverWithNavigationProperties
    {
        public Approver Approver { get; set; }

        public IdentityUser AppUser { get; set; }
    }
}
