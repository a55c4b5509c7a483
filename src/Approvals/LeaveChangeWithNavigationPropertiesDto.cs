/*
 * Outbound form of the LeaveChange and Leave pairing, using their DTOs.
 */
namespace Zaltavan.School.Approvals
{
    public class LeaveChangeWithNavigationPropertiesDto
    {
        public LeaveChangeDto LeaveChange { get; set; }
        public LeaveDto Leave { get; set; }
    }
}
