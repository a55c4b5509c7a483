/*
 * DTO form of an annual cost row paired with its staff member.
 */
namespace Zaltavan.School.Staffs;

public class StaffAnnualCostWithNavigationPropertiesDto
{
    public StaffAnnualCostDto StaffAnnualCost { get; set; }

    public StaffDto Staff { get; set; }
}
