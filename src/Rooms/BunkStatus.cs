/*
 * Occupancy state of a bunk: Vacant, Occupied or Maintenance.
 */
namespace Zaltavan.School.Rooms
{
    public enum BunkStatus
    {
        Vacant,
        Occupied,
        Maintenance
    }
}
