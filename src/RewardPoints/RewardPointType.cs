/*
 * Kind of a reward-point entry; IRewardPointsManager uses RuleTurnOn as its default.
 */
namespace Zaltavan.School.RewardPoints;

public enum RewardPointType
{
    Increase,
    RuleTurnOn,
    Registration
}
