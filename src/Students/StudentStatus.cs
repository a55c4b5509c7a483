/*
 * Where a student currently stands; StudentManager.UpdateStudentState sets it.
 */
namespace Zaltavan.School.Students
{
    public enum StudentStatus
    {
        InSchool,
        OnCampus,
        UnCheckOut
    }
}
