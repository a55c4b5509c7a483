/*
 * Paged, sorted filter for pay units assigned to pay structures. It has ranges over base amount,
 * factor and display order, flags for automatic calculation, deduction, keeping due equal to
 * actual and exclusion from the total, and exact structure and unit.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Salaries;

public class GetPayStructurePayUnitsInput : PagedAndSortedResultRequestDto
{
    public string FilterText { get; set; }
    public Guid? PayStructureId { get; set; }
    public Guid? PayUnitId { get; set; }
    public decimal? BaseAmountMin { get; set; }
    public decimal? BaseAmountMax { get; set; }
    public decimal? FactorMin { get; set; }
    public decimal? FactorMax { get; set; }
    public bool? IsAutomaticallyCalculateEnabled { get; set; }
    public int? DisplayOrderMin { get; set; }
    public int? DisplayOrderMax { get; set; }
    public bool? IsDeduction { get; set; }
    public bool? KeepDueSameAsActual { get; set; }
    public bool? NotIncludedInTotal { get; set; }
}
