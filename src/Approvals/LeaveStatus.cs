namespace Zaltavan.School.Approvals
{
    // Open leaves (not yet returned) are numbered up to Overdue: the student list counts LeaveState <= Overdue as open.
    public enum LeaveStatus
    {
        NotLeave = 0,
        Leaved = 10,
        Overdue = 15,
        Returned = 20,
        Canceled = 30
    }
}
