/*
 * Domain service that appends reward-point entries and reads a user's balance. Adding an entry
 * first reads the balance through the repository sum and then inserts the entry carrying that
 * balance plus its points. The balance query therefore runs before the insert, so the new entry is
 * not counted twice.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Domain.Services;

namespace Zaltavan.School.RewardPoints;

public class RewardPointsManager : DomainService, IRewardPointsManager
{
    protected IRewardPointsHistoryRepository _rewardPointsHistoryRepository;

    public RewardPointsManager(IRewardPointsHistoryRepository rewardPointsHistoryRepository)
    {
        _rewardPointsHistoryRepository = rewardPointsHistoryRepository;
    }

    public virtual async Task AddRewardPointsHistoryEntryAsync(Guid? tenantId, Guid appUserId, int points, string entryDescription, decimal multiplier = 0,
        RewardPointType entryType = RewardPointType.RuleTurnOn, DateTime? activationDate = null, DateTime? revocationDate = null)
    {
        var now = Clock.Now;
        // A null or past activation date counts as active now, while a future one leaves the
        // balance unknown.
        var isActive = activationDate == null || activationDate <= now;
        // For example, a balance of 120 and 30 new active points store 150. autoSave writes the
        // row before the method returns.
        await _rewardPointsHistoryRepository.InsertAsync(new RewardPointsHistory
        {
            Id = GuidGenerator.Create(),
            TenantId = tenantId,
            AppUserId = appUserId,
            Points = points,
            // The balance after this entry, known only for entries that count from now on.
            PointsBalance = isActive ? await GetRewardPointsBalanceAsync(appUserId) + points : null,
            UsedAmount = multiplier,
            Message = entryDescription,
            CreatedOnTime = activationDate ?? now,
            EndDate = revocationDate,
            RewardPointType = entryType
        }, autoSave: true);
    }

    public virtual Task<int> GetRewardPointsBalanceAsync(Guid appUserId)
    {
        return _rewardPointsHistoryRepository.GetActivePointsSumAsync(appUserId, Clock.Now);
    }
}
