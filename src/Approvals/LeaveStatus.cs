namespace Zaltavan.School.Approvals
{
    // Open leaves (not yet returned) are numbered up to 15: the student list counts (int)LeaveState <= 15 as open.
    public enum LeaveStatus
    {
        NotLeave = 0,
        Leaved = 10,
        Overdue = 15,
        Returned = 20,
        Canceled = 30
    }
}
