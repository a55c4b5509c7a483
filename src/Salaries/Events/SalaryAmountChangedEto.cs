/*
 * Event payload for a changed salary amount. It names the tenant, staff, pay structure and salary,
 * gives the salary date and paid time, and carries the pre-tax, actually paid and planned cost
 * amounts.
 */
using System;

namespace Zaltavan.School.Salaries.Events;

public class SalaryAmountChangedEto
{
    public Guid? TenantId { get; set; }
    public Guid StaffId { get; set; }
    public Guid PayStructureId { get; set; }
    public Guid SalaryId { get; set; }
    public DateTime? SalaryDate { get; set; }
    public DateTime? SalaryPaidTime { get; set; }
    public decimal SalaryBeforeTax { get; set; }
    public decimal ActualPaid { get; set; }
    public decimal PlannedCost { get; set; }
}
