/*
 * Usage type stored on each room and filterable through GetRoomsInput; it has two members.
 */
namespace Zaltavan.School.Rooms
{
    public enum RoomUsageType
    {
        遗体停放,
        骨灰存放
    }
}
