/*
 * Unit for delaying point activation, converted to hours by ToHours.
 */
namespace Zaltavan.School.RewardPoints;

public enum RewardPointsActivatingDelayPeriod
{
    Hours,
    Days
}
