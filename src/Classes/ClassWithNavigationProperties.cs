/*
 * Pairs a class with the ClassCategory that its ClassCategoryId refers to.
 */
namespace Zaltavan.School.Classes
{
    public class ClassWithNavigationProperties
    {
        public Class Class { get; set; }

        public ClassCategory ClassCategory { get; set; }
    }
}
