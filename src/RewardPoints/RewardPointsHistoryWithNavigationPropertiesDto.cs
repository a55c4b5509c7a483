/*
 * Output pairing of a reward-point entry and its user, both as DTOs.
 */
using Volo.Abp.Identity;

namespace Zaltavan.School.RewardPoints;

public class RewardPointsHistoryWithNavigationPropertiesDto
{
    public RewardPointsHistoryDto RewardPointsHistory { get; set; }

    public IdentityUserDto AppUser { get; set; }
}
