/*
 * The kinds of pay unit; Normal, listed first, is the default value.
 */
namespace Zaltavan.School.Salaries;

public enum PayUnitType
{
    Normal,
    Attendance,
    PositionAttendance,
    Difference
}
