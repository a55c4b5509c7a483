/*
 * The three ways a student can leave school. Without explicit values they take 0, 1 and 2 in
 * declaration order.
 */
namespace Zaltavan.School.Approvals
{
    public enum LeaveSchoolType
    {
        Graduation,
        Transfer,
        Dropout
    }
}
