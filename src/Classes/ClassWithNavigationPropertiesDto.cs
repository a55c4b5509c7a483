/*
 * Client-facing class bundle holding DTOs of the class, its category and a StudentClass record.
 */
using Zaltavan.School.Students;

namespace Zaltavan.School.Classes
{
    public class ClassWithNavigationPropertiesDto
    {
        public ClassDto Class { get; set; }

        public ClassCategoryDto ClassCategory { get; set; }

        public StudentClassDto StudentClass { get; set; }
    }
}
