/*
 * Paged, sorted filter for salaries. It has free text and text fields, Min/Max ranges over dates,
 * amounts, attendance days and planned cost, and exact payment method, staff and pay structure.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Salaries;

public class GetSalariesInput : PagedAndSortedResultRequestDto
{
    public string FilterText { get; set; }
    public string Name { get; set; }
    public string DisplayName { get; set; }
    /// <summary>
    /// Date and SalaryDate are filtered through separate ranges.
    /// </summary>
    public DateTime? DateMin { get; set; }
    public DateTime? DateMax { get; set; }
    public string Description { get; set; }
    public decimal? SalaryBeforeTaxMin { get; set; }
    public decimal? SalaryBeforeTaxMax { get; set; }
    public decimal? IndividualIncomeTaxMin { get; set; }
    public decimal? IndividualIncomeTaxMax { get; set; }
    public decimal? OtherDeductedMin { get; set; }
    public decimal? OtherDeductedMax { get; set; }
    public decimal? ActualPaidMin { get; set; }
    public decimal? ActualPaidMax { get; set; }
    public Guid? PaymentMethodId { get; set; }
    /// <summary>
    /// The attendance day bounds are decimals, so a range can start or end on a fractional day.
    /// </summary>
    public decimal? AttendanceDueDaysMin { get; set; }
    public decimal? AttendanceDueDaysMax { get; set; }
    public decimal? AttendanceDaysMin { get; set; }
    public decimal? AttendanceDaysMax { get; set; }
    /// <summary>
    /// Position attendance has its own due-day and actual-day ranges next to the general ones.
    /// </summary>
    public decimal? PositionAttendanceDueDaysMin { get; set; }
    public decimal? PositionAttendanceDueDaysMax { get; set; }
    public decimal? PositionAttendanceDaysMin { get; set; }
    public decimal? PositionAttendanceDaysMax { get; set; }
    public string SerialNumber { get; set; }
    public DateTime? SalaryDateMin { get; set; }
    public DateTime? SalaryDateMax { get; set; }
    public string Comment { get; set; }
    public decimal? PlannedCostMin { get; set; }
    public decimal? PlannedCostMax { get; set; }
    public Guid? StaffId { get; set; }
    public Guid? PayStructureId { get; set; }
}
