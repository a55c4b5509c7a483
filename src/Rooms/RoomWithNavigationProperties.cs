/*
 * Pairs a room entity with its building entity.
 */
using Zaltavan.School.Buildings;

namespace Zaltavan.School.Rooms
{
    public class RoomWithNavigationProperties
    {
        public Room Room { get; set; }

        public Building Building { get; set; }
    }
}
