/*
 * Filters a group query by type, device and group ids, with paging but no sorting.
 */
using System.Collections.Generic;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.SenseTime;

public class GetGroupsInput : PagedResultRequestDto
{
    public int? Type { get; set; }
    public long? DeviceId { get; set; }
    public List<long> GroupIds { get; set; }
}
