/*
 * Returns a room with its id and its stored fields, without the create and update flags.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Rooms
{
    public class RoomDto : EntityDto<Guid>
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public int Floor { get; set; }
        public int Capacity { get; set; }
        public string State { get; set; }
        public RoomUsageType UsageType { get; set; }
        public Guid? OUId { get; set; }
        public Guid? BuildingId { get; set; }
    }
}
