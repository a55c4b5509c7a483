/*
 * Pairs a bunk with its Room, as one read result.
 */
using Zaltavan.School.Rooms;

namespace Zaltavan.School.Bunks
{
    public class BunkWithNavigationProperties
    {
        public Bunk Bunk { get; set; }

        public Room Room { get; set; }
    }
}
