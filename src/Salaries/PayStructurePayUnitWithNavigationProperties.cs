/*
 * Holds a pay structure line together with its pay unit and its pay structure.
 */
namespace Zaltavan.School.Salaries;

public class PayStructurePayUnitWithNavigationProperties
{
    public PayStructurePayUnit PayStructurePayUnit { get; set; }

    public PayUnit PayUnit { get; set; }

    public PayStructure PayStructure { get; set; }
}
