/*
 * Paged, sorted filter for pay units by free text, name, alias, display name, unit type and
 * category.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Salaries;

public class GetPayUnitsInput : PagedAndSortedResultRequestDto
{
    public string FilterText { get; set; }
    public string Name { get; set; }
    public string Alias { get; set; }
    public string DisplayName { get; set; }
    public PayUnitType? PayUnitType { get; set; }
    public Guid? PayUnitCategoryId { get; set; }
}
