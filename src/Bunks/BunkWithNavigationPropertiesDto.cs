/*
 * Outward form of a bunk read result: the bunk DTO, its room DTO, and a ResidentName string.
 */
using Zaltavan.School.Rooms;

namespace Zaltavan.School.Bunks
{
    public class BunkWithNavigationPropertiesDto
    {
        public BunkDto Bunk { get; set; }

        public RoomDto Room { get; set; }

        public string ResidentName { get; set; }
    }
}
