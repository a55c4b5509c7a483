/*
 * Read result sent outward: the leave-school DTO, the matching student DTO, and the strings
 * Description1 and Description2.
 */
using Zaltavan.School.Students;

namespace Zaltavan.School.Approvals
{
    public class LeaveSchoolWithNavigationPropertiesDto
    {
        public LeaveSchoolDto LeaveSchool { get; set; }
        public StudentDto Student { get; set; }
        public string Description1 { get; set; }
        public string Description2 { get; set; }
    }
}
