/*
 * Staff, fiscal year and pay structure for creating an annual pay plan.
 */
using System;

namespace Zaltavan.School.Staffs;

public class StaffAnnualPayPlanCreateDto
{
    public Guid StaffId { get; set; }
    public Guid FiscalYearId { get; set; }
    public Guid PayStructureId { get; set; }
}
