/*
 * Output form of a pay unit with its category, each as a DTO.
 */
namespace Zaltavan.School.Salaries;

public class PayUnitWithNavigationPropertiesDto
{
    public PayUnitDto PayUnit { get; set; }

    public PayUnitCategoryDto PayUnitCategory { get; set; }
}
