/*
 * Paged, sorted query input for staff pay structure lists. It carries a free-text filter, date and
 * cost ranges, paid and lock flags, and optional staff and pay structure ids.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Staffs;

public class GetStaffPayStructuresInput : PagedAndSortedResultRequestDto
{
    public string FilterText { get; set; }
    public DateTime? BeginDateMin { get; set; }
    public DateTime? BeginDateMax { get; set; }
    public DateTime? EndDateMin { get; set; }
    public DateTime? EndDateMax { get; set; }
    public decimal? EstimatedCostMin { get; set; }
    public decimal? EstimatedCostMax { get; set; }
    /// <summary>
    /// Nullable, unlike the entity's flag, so a query can leave paid status unset and the entity's
    /// false never has to stand in for it.
    /// </summary>
    public bool? IsPaid { get; set; }
    public DateTime? PaidTimeMin { get; set; }
    public DateTime? PaidTimeMax { get; set; }
    public DateTime? SalaryDateMin { get; set; }
    public DateTime? SalaryDateMax { get; set; }
    public decimal? ActualCostMin { get; set; }
    public decimal? ActualCostMax { get; set; }
    public decimal? CurrentCostMin { get; set; }
    public decimal? CurrentCostMax { get; set; }
    public bool? LockCurrentCost { get; set; }
    public Guid? StaffId { get; set; }
    public Guid? PayStructureId { get; set; }
}
