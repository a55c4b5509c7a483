/*
 * The kinds of leave an applicant may take. Without explicit values they take 0, 1 and 2 in order.
 */
namespace Zaltavan.School.Approvals
{
    public enum LeaveType
    {
        Personal,
        Sick,
        Other
    }
}
