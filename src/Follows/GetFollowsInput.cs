/*
 * Paged, sorted query for follows whose members match the filter arguments of IFollowRepository's
 * list and count methods. Both time filters come as Min/Max pairs, and each linked entity is
 * filtered by a nullable Guid. Paging and sorting come from the base class.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Follows;

public class GetFollowsInput : PagedAndSortedResultRequestDto
{
    public string FilterText { get; set; }
    public string Record { get; set; }
    public DateTime? FollowUpTimeMin { get; set; }
    public DateTime? FollowUpTimeMax { get; set; }
    public DateTime? NextFollowUpTimeMin { get; set; }
    public DateTime? NextFollowUpTimeMax { get; set; }
    public string Source { get; set; }
    public int? SourceType { get; set; }
    public int? RecordType { get; set; }
    public Guid? FollowUpWayId { get; set; }
    public Guid? FollowStatusId { get; set; }
    public Guid? StudentId { get; set; }
    public Guid? AppUserId { get; set; }
}
