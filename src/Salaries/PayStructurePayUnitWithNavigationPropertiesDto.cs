/*
 * Output form of a pay structure line with its pay unit and pay structure, each as a DTO.
 */
namespace Zaltavan.School.Salaries;

public class PayStructurePayUnitWithNavigationPropertiesDto
{
    public PayStructurePayUnitDto PayStructurePayUnit { get; set; }

    public PayUnitDto PayUnit { get; set; }

    public PayStructureDto PayStructure { get; set; }
}
