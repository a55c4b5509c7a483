/*
 * Staff annual cost data returned by the service, keyed by Guid. It has the same fields as the
 * entity, minus tenant and audit data.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Staffs;

public class StaffAnnualCostDto : EntityDto<Guid>
{
    public Guid StaffId { get; set; }
    public Guid FiscalYearId { get; set; }
    public string FiscalYearName { get; set; }
    public string FiscalYearCode { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public int CalendarYear { get; set; }
    public decimal EstimatedCost { get; set; }
    public decimal CurrentCost { get; set; }
    public decimal ActualCost { get; set; }
}
