/*
 * Identifies the staff member and fiscal year of the pay plan to update.
 */
using System;

namespace Zaltavan.School.Staffs;

public class StaffAnnualPayPlanUpdateDto
{
    public Guid StaffId { get; set; }
    public Guid FiscalYearId { get; set; }
}
