/*
 * Pairs a staff pay structure row with its Staff and PayStructure entities.
 */
using Zaltavan.School.Salaries;

namespace Zaltavan.School.Staffs;

public class StaffPayStructureWithNavigationProperties
{
    public StaffPayStructure StaffPayStructure { get; set; }

    public Staff Staff { get; set; }

    public PayStructure PayStructure { get; set; }
}
