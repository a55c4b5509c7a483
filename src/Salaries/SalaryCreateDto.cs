/*
 * Input for creating a salary, with the same fields as Salary except TenantId and SerialNumber.
 * This input has no serial number field, while SalaryUpdateDto has one. No field is marked
 * required, unlike the pay item and pay structure inputs.
 */
using System;

namespace Zaltavan.School.Salaries;

public class SalaryCreateDto
{
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public DateTime? Date { get; set; }
    public string Description { get; set; }
    public decimal SalaryBeforeTax { get; set; }
    public decimal IndividualIncomeTax { get; set; }
    public decimal OtherDeducted { get; set; }
    public decimal ActualPaid { get; set; }
    public Guid? PaymentMethodId { get; set; }
    public decimal? AttendanceDueDays { get; set; }
    public decimal? AttendanceDays { get; set; }
    public decimal? PositionAttendanceDueDays { get; set; }
    public decimal? PositionAttendanceDays { get; set; }
    public DateTime? SalaryDate { get; set; }
    public string Comment { get; set; }
    public decimal PlannedCost { get; set; }
    public Guid? StaffId { get; set; }
    public Guid? PayStructureId { get; set; }
}
