/*
 * Client-facing form of ClassStaffWithNavigationProperties, holding DTOs of the assignment, its
 * class and its staff member.
 */
using Zaltavan.School.Staffs;

namespace Zaltavan.School.Classes
{
    public class ClassStaffWithNavigationPropertiesDto
    {
        public ClassStaffDto ClassStaff { get; set; }

        public ClassDto Class { get; set; }

        public StaffDto Staff { get; set; }
    }
}
