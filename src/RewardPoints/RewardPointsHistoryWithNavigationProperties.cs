/*
 * Pairs a reward-point entry with its Identity user entity.
 */
using Volo.Abp.Identity;

namespace Zaltavan.School.RewardPoints;

public class RewardPointsHistoryWithNavigationProperties
{
    public RewardPointsHistory RewardPointsHistory { get; set; }

    public IdentityUser AppUser { get; set; }
}
