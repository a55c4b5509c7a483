/*
 * Holds a pay unit with its category, which may be absent because the link is nullable.
 */
namespace Zaltavan.School.Salaries;

public class PayUnitWithNavigationProperties
{
    public PayUnit PayUnit { get; set; }

    public PayUnitCategory PayUnitCategory { get; set; }
}
