/*
 * Approval state used by Approver and Leave; the members are numbered 0 and 1 in declaration
 * order.
 */
namespace Zaltavan.School.Approvals
{
    public enum ApprovalStatus
    {
        Approver,
        Agreed
    }
}
