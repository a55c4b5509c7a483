/*
 * Paged, sorted filter for pay structures by free text, name, display name, alias, description and
 * a display order range.
 */
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Salaries;

public class GetPayStructuresInput : PagedAndSortedResultRequestDto
{
    public string FilterText { get; set; }
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public string Alias { get; set; }
    public string Description { get; set; }
    public int? DisplayOrderMin { get; set; }
    public int? DisplayOrderMax { get; set; }
}
