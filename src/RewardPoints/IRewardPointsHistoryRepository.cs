/*
 * Repository contract for reward-point history entries, adding user-joined reads and a balance sum
 * to the generic repository. The list and count methods take the same filters, so a single input
 * can produce both a page and its total. Every filter defaults to null, and paging defaults to
 * skipping no rows and returning up to int.MaxValue rows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.RewardPoints;

public interface IRewardPointsHistoryRepository : IRepository<RewardPointsHistory, Guid>
{
    Task<RewardPointsHistoryWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

    Task<List<RewardPointsHistoryWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, int? pointsMin = null, int? pointsMax = null,
        int? pointsBalanceMin = null, int? pointsBalanceMax = null, decimal? usedAmountMin = null, decimal? usedAmountMax = null, string message = null,
        DateTime? endDateMin = null, DateTime? endDateMax = null, int? validPointsMin = null, int? validPointsMax = null, Guid? relatedOrderId = null,
        DateTime? createdOnTimeMin = null, DateTime? createdOnTimeMax = null, RewardPointType? rewardPointType = null, Guid? appUserId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

    Task<long> GetCountAsync(string filterText = null, int? pointsMin = null, int? pointsMax = null,
        int? pointsBalanceMin = null, int? pointsBalanceMax = null, decimal? usedAmountMin = null, decimal? usedAmountMax = null, string message = null,
        DateTime? endDateMin = null, DateTime? endDateMax = null, int? validPointsMin = null, int? validPointsMax = null, Guid? relatedOrderId = null,
        DateTime? createdOnTimeMin = null, DateTime? createdOnTimeMax = null, RewardPointType? rewardPointType = null, Guid? appUserId = null);

    /// <summary>
    /// RewardPointsManager calls this with Clock.Now and treats the result as the user's balance.
    /// It adds the points of a new active entry to that result to fill PointsBalance.
    /// </summary>
    Task<int> GetActivePointsSumAsync(Guid appUserId, DateTime now);
}
