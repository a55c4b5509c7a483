/*
 * Lists genders. Male is 0, so an unset Gender field reads as Male.
 */
namespace Zaltavan.School.Shared
{
    public enum Gender
    {
        Male,
        Female
    }
}
