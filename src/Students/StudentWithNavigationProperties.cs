using Zaltavan.School.Terms;

namespace Zaltavan.School.Students
{
    public class StudentWithNavigationProperties
    {
        public Student Student { get; set; }

        public Term Term { get; set; }
    }
}
