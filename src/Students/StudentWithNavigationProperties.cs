/*
 * Bundles a Student with Term, Grade, Class and SchoolUnit entities; nothing here fills or checks
 * them, so each may be null.
 */
using Zaltavan.School.Classes;
using Zaltavan.School.Grades;
using Zaltavan.School.Schools;
using Zaltavan.School.Terms;

namespace Zaltavan.School.Students
{
    public class StudentWithNavigationProperties
    {
        public Student Student { get; set; }

        public Term Term { get; set; }

        public Grade Grade { get; set; }

        public Class Class { get; set; }

        public SchoolUnit SchoolUnit { get; set; }
    }
}
