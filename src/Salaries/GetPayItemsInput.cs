/*
 * Paged, sorted filter for pay items: free text, name, Min/Max ranges over base amount, factor,
 * due, actually paid and display order, and exact salary and pay unit.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Salaries;

public class GetPayItemsInput : PagedAndSortedResultRequestDto
{
    public string FilterText { get; set; }
    public string Name { get; set; }
    public decimal? BaseAmountMin { get; set; }
    public decimal? BaseAmountMax { get; set; }
    public decimal? FactorMin { get; set; }
    public decimal? FactorMax { get; set; }
    public decimal? DueMin { get; set; }
    public decimal? DueMax { get; set; }
    public decimal? ActualPaidMin { get; set; }
    public decimal? ActualPaidMax { get; set; }
    public int? DisplayOrderMin { get; set; }
    public int? DisplayOrderMax { get; set; }
    public Guid? SalaryId { get; set; }
    public Guid? PayUnitId { get; set; }
}
