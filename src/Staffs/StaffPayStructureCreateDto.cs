/*
 * Input for creating a staff pay structure. It carries every entity field and both ids.
 */
using System;

namespace Zaltavan.School.Staffs;

public class StaffPayStructureCreateDto
{
    public DateTime BeginDate { get; set; }
    public DateTime EndDate { get; set; }
    public decimal EstimatedCost { get; set; }
    public bool IsPaid { get; set; }
    public decimal ActualCost { get; set; }
    public decimal CurrentCost { get; set; }
    public bool LockCurrentCost { get; set; }
    public DateTime? PaidTime { get; set; }
    public DateTime? SalaryDate { get; set; }
    public Guid StaffId { get; set; }
    public Guid PayStructureId { get; set; }
}
