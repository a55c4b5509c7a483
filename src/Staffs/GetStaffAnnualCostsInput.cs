/*
 * Paged, sorted query input for staff annual cost lists. It carries a free-text filter and
 * optional filters on fiscal year, staff, the three cost amounts, calendar year, and start and end
 * dates.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Staffs;

public class GetStaffAnnualCostsInput : PagedAndSortedResultRequestDto
{
    public string FilterText { get; set; }
    public Guid? FiscalYearId { get; set; }
    public string FiscalYearName { get; set; }
    public string FiscalYearCode { get; set; }
    /// <summary>
    /// Min and Max come in pairs for each value and are nullable, so either bound can be left
    /// unset.
    /// </summary>
    public decimal? EstimatedCostMin { get; set; }
    public decimal? EstimatedCostMax { get; set; }
    public decimal? ActualCostMin { get; set; }
    public decimal? ActualCostMax { get; set; }
    public decimal? CurrentCostMin { get; set; }
    public decimal? CurrentCostMax { get; set; }
    public int? CalendarYearMin { get; set; }
    public int? CalendarYearMax { get; set; }
    public DateTime? StartDateMin { get; set; }
    public DateTime? StartDateMax { get; set; }
    public DateTime? EndDateMin { get; set; }
    public DateTime? EndDateMax { get; set; }
    public Guid? StaffId { get; set; }
}
