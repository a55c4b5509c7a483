/*
 * Kind of item that an Approver row belongs to; the members are numbered 0 and 1 in declaration
 * order.
 */
namespace Zaltavan.School.Approvals
{
    public enum ApprovalType
    {
        Personal,
        LeaveSchool
    }
}
