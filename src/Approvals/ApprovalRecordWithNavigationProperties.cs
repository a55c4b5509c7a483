/*
 * Pairs an ApprovalRecord with the Approver row that its ApproverId names.
 */
namespace Zaltavan.School.Approvals
{
    public class ApprovalRecordWithNavigationProperties
    {
        public ApprovalRecord ApprovalRecord { get; set; }

        public Approver Approver { get; set; }
    }
}
