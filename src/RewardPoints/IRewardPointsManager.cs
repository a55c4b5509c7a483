/*
 * Contract for adding point entries and reading a user's current balance. By default an entry is
 * RuleTurnOn with multiplier 0, no activation date and no revocation date.
 */
using System;
using System.Threading.Tasks;

namespace Zaltavan.School.RewardPoints;

public interface IRewardPointsManager
{
    Task AddRewardPointsHistoryEntryAsync(Guid? tenantId, Guid appUserId, int points, string entryDescription, decimal multiplier = 0,
        RewardPointType entryType = RewardPointType.RuleTurnOn, DateTime? activationDate = null, DateTime? revocationDate = null);

    Task<int> GetRewardPointsBalanceAsync(Guid appUserId);
}
