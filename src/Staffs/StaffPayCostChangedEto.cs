/*
 * Event payload naming the tenant, staff member, annual period and annual cost row whose pay cost
 * changed.
 */
using System;

namespace Zaltavan.School.Staffs;

public class StaffPayCostChangedEto
{
    public Guid? TenantId { get; set; }
    public Guid StaffId { get; set; }
    public DateTime AnnualStartDate { get; set; }
    public DateTime AnnualEndDate { get; set; }
    public Guid StaffAnnualCostId { get; set; }
}
