/*
 * Paged, sorted query for follow statuses; nullable members let a caller leave any filter unset,
 * and IsPreSelected has three states.
 */
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Follows;

public class GetFollowStatusesInput : PagedAndSortedResultRequestDto
{
    public string FilterText { get; set; }
    public string Name { get; set; }
    public bool? IsPreSelected { get; set; }
    public int? DisplayOrderMin { get; set; }
    public int? DisplayOrderMax { get; set; }
}
