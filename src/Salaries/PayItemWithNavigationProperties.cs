/*
 * Holds a pay item together with the salary and pay unit it links to.
 */
namespace Zaltavan.School.Salaries;

public class PayItemWithNavigationProperties
{
    public PayItem PayItem { get; set; }

    public Salary Salary { get; set; }

    public PayUnit PayUnit { get; set; }
}
