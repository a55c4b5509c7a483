/*
 * Pairs a leave-school entity with the Student it refers to, as one read result.
 */
using Zaltavan.School.Students;

namespace Zaltavan.School.Approvals
{
    public class LeaveSchoolWithNavigationProperties
    {
        public LeaveSchool LeaveSchool { get; set; }

        public Student Student { get; set; }
    }
}
