/*
 * Pairs a class-staff assignment with the Class and Staff records that its ClassId and StaffId
 * point to.
 */
using Zaltavan.School.Staffs;

namespace Zaltavan.School.Classes
{
    public class ClassStaffWithNavigationProperties
    {
        public ClassStaff ClassStaff { get; set; }

        public Class Class { get; set; }

        public Staff Staff { get; set; }
    }
}
