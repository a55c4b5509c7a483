/*
 * Paged, sorted room filter: free text, name, description and state, floor and capacity ranges,
 * and exact usage type, OUId and building.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Rooms
{
    public class GetRoomsInput : PagedAndSortedResultRequestDto
    {
        public string FilterText { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int? FloorMin { get; set; }
        public int? FloorMax { get; set; }
        public int? CapacityMin { get; set; }
        public int? CapacityMax { get; set; }
        public string State { get; set; }
        public RoomUsageType? UsageType { get; set; }
        public Guid? OUId { get; set; }
        public Guid? BuildingId { get; set; }
    }
}
