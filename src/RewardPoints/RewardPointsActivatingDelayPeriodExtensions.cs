/*
 * Converts a delay in the given unit to hours, so 3 Days gives 72 and 3 Hours gives 3.
 */
using System;

namespace Zaltavan.School.RewardPoints;

public static class RewardPointsActivatingDelayPeriodExtensions
{
    public static int ToHours(this RewardPointsActivatingDelayPeriod period, int delay)
    {
        return period switch
        {
            RewardPointsActivatingDelayPeriod.Hours => delay,
            RewardPointsActivatingDelayPeriod.Days => delay * 24,
            _ => throw new ArgumentOutOfRangeException(nameof(period))
        };
    }
}
