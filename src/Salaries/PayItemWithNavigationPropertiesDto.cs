/*
 * Output form of a pay item with its salary and pay unit, each as a DTO.
 */
namespace Zaltavan.School.Salaries;

public class PayItemWithNavigationPropertiesDto
{
    public PayItemDto PayItem { get; set; }

    public SalaryDto Salary { get; set; }

    public PayUnitDto PayUnit { get; set; }
}
