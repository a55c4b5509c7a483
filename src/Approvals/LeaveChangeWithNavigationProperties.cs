/*
 * Pairs a LeaveChange with the Leave that its LeaveId names.
 */
namespace Zaltavan.School.Approvals
{
    public class LeaveChangeWithNavigationProperties
    {
        public LeaveChange LeaveChange { get; set; }

        public Leave Leave { get; set; }
    }
}
