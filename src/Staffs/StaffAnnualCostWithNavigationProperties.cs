/*
 * Pairs an annual cost row with its staff member's entity.
 */
namespace Zaltavan.School.Staffs;

public class StaffAnnualCostWithNavigationProperties
{
    public StaffAnnualCost StaffAnnualCost { get; set; }

    public Staff Staff { get; set; }
}
