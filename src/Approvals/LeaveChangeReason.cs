/*
 * Why a LeaveChange was recorded; the members are numbered 0 to 2 in declaration order.
 */
namespace Zaltavan.School.Approvals
{
    public enum LeaveChangeReason
    {
        NewLeave,
        Leaved,
        Returned
    }
}
