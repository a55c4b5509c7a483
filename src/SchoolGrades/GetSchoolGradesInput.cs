/*
 * Carries paging, sorting and filter values for listing school grades. The nullable Min and Max
 * let a request leave either sequence bound unset.
 */
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.SchoolGrades;

public class GetSchoolGradesInput : PagedAndSortedResultRequestDto
{
    public string FilterText { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string Stage { get; set; }
    public string Group { get; set; }
    public int? ProcessSequenceMin { get; set; }
    public int? ProcessSequenceMax { get; set; }
}
