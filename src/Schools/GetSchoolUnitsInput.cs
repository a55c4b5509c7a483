/*
 * Carries paging, sorting and filters for listing school units, including an optional
 * display-order range.
 */
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Schools;

public class GetSchoolUnitsInput : PagedAndSortedResultRequestDto
{
    public string FilterText { get; set; }
    public string Name { get; set; }
    public string FullName { get; set; }
    public string Description { get; set; }
    public int? DisplayOrderMin { get; set; }
    public int? DisplayOrderMax { get; set; }
}
