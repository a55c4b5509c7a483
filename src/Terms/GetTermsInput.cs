/*
 * Paged, sorted query input for terms. Beyond the base's skip, count and sorting, each filter here
 * has a same-named parameter on ITermRepository's list and count methods, so the input can be
 * passed through field by field.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Terms;

public class GetTermsInput : PagedAndSortedResultRequestDto
{
    public string FilterText { get; set; }
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public string Description { get; set; }
    public string Code { get; set; }
    public int? PeriodMin { get; set; }
    public int? PeriodMax { get; set; }
    public string TermType { get; set; }
    public int? DisplayOrderMin { get; set; }
    public int? DisplayOrderMax { get; set; }
    public Guid? TermMeasureUnitId { get; set; }
}
