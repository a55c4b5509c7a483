/*
 * Output for one room: the room and its building as DTOs, plus its bunks with their own navigation
 * data.
 */
using System.Collections.Generic;
using Zaltavan.School.Buildings;
using Zaltavan.School.Bunks;

namespace Zaltavan.School.Rooms
{
    public class RoomWithNavigationPropertiesDto
    {
        public RoomDto Room { get; set; }

        public BuildingDto Building { get; set; }

        public List<BunkWithNavigationPropertiesDto> Bunks { get; set; }
    }
}
