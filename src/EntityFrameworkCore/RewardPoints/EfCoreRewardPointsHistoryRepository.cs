/*
 * Reads RewardPointsHistory rows for listing, counting and point totals. The id lookup, the list
 * and the count start from a left join to IdentityUser on AppUserId and share ApplyFilter, and
 * only the list sorts and pages. GetActivePointsSumAsync works directly on the history entities
 * without the join.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Identity;
using Zaltavan.School.RewardPoints;

namespace Zaltavan.School.EntityFrameworkCore.RewardPoints;

public class EfCoreRewardPointsHistoryRepository : EfCoreRepository<SchoolDbContext, RewardPointsHistory, Guid>, IRewardPointsHistoryRepository
{
    public EfCoreRewardPointsHistoryRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<RewardPointsHistoryWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
    {
        // Returns null when no history entry has this id.
        return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.RewardPointsHistory.Id == id);
    }

    /// <summary>
    /// A null filter argument drops its condition instead of matching null columns. The paging
    /// defaults, skipCount 0 and maxResultCount int.MaxValue, return all matching rows.
    /// </summary>
    public virtual async Task<List<RewardPointsHistoryWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, int? pointsMin = null, int? pointsMax = null,
        int? pointsBalanceMin = null, int? pointsBalanceMax = null, decimal? usedAmountMin = null, decimal? usedAmountMax = null, string message = null,
        DateTime? endDateMin = null, DateTime? endDateMax = null, int? validPointsMin = null, int? validPointsMax = null, Guid? relatedOrderId = null,
        DateTime? createdOnTimeMin = null, DateTime? createdOnTimeMax = null, RewardPointType? rewardPointType = null, Guid? appUserId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
    {
        var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, pointsMin, pointsMax, pointsBalanceMin, pointsBalanceMax, usedAmountMin, usedAmountMax,
            message, endDateMin, endDateMax, validPointsMin, validPointsMax, relatedOrderId, createdOnTimeMin, createdOnTimeMax, rewardPointType, appUserId);
        // The default order is CreatedOnTime newest first. Custom sorting strings reach fields
        // through RewardPointsHistory. or AppUser., because rows are the joined wrapper.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "RewardPointsHistory." + nameof(RewardPointsHistory.CreatedOnTime) + " desc" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync();
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, int? pointsMin = null, int? pointsMax = null,
        int? pointsBalanceMin = null, int? pointsBalanceMax = null, decimal? usedAmountMin = null, decimal? usedAmountMax = null, string message = null,
        DateTime? endDateMin = null, DateTime? endDateMax = null, int? validPointsMin = null, int? validPointsMax = null, Guid? relatedOrderId = null,
        DateTime? createdOnTimeMin = null, DateTime? createdOnTimeMax = null, RewardPointType? rewardPointType = null, Guid? appUserId = null)
    {
        // Counts one row per history entry, since the join matches on the user's key and
        // DefaultIfEmpty keeps entries that have no user.
        return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, pointsMin, pointsMax, pointsBalanceMin, pointsBalanceMax, usedAmountMin, usedAmountMax,
            message, endDateMin, endDateMax, validPointsMin, validPointsMax, relatedOrderId, createdOnTimeMin, createdOnTimeMax, rewardPointType, appUserId).LongCountAsync();
    }

    /// <summary>
    /// Adds up Points for one user over the entries that the entity's IsActiveAt predicate accepts
    /// at now, with both Where clauses and the sum translated into one database query. The caller
    /// supplies the instant, so the method reads no clock itself. When no entry matches, EF Core
    /// returns 0 for the int sum.
    /// </summary>
    public virtual async Task<int> GetActivePointsSumAsync(Guid appUserId, DateTime now)
    {
        return await (await GetQueryableAsync())
            .Where(RewardPointsHistory.IsActiveAt(now))
            .Where(e => e.AppUserId == appUserId)
            .SumAsync(e => e.Points);
    }

    protected virtual async Task<IQueryable<RewardPointsHistoryWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
    {
        var dbContext = await GetDbContextAsync();
        // Left join: entries whose AppUserId matches no IdentityUser stay in the result with
        // AppUser null.
        return from rewardPointsHistory in await GetQueryableAsync()
               join appUser in dbContext.Set<IdentityUser>() on rewardPointsHistory.AppUserId equals appUser.Id into appUsers
               from appUser in appUsers.DefaultIfEmpty()
               select new RewardPointsHistoryWithNavigationProperties { RewardPointsHistory = rewardPointsHistory, AppUser = appUser };
    }

    protected virtual IQueryable<RewardPointsHistoryWithNavigationProperties> ApplyFilter(IQueryable<RewardPointsHistoryWithNavigationProperties> query, string filterText,
        int? pointsMin, int? pointsMax, int? pointsBalanceMin, int? pointsBalanceMax, decimal? usedAmountMin, decimal? usedAmountMax, string message,
        DateTime? endDateMin, DateTime? endDateMax, int? validPointsMin, int? validPointsMax, Guid? relatedOrderId,
        DateTime? createdOnTimeMin, DateTime? createdOnTimeMax, RewardPointType? rewardPointType, Guid? appUserId)
    {
        // filterText and message both test Message, so giving both means it must contain each.
        // Every numeric, amount and date bound is inclusive and applied on its own, so a pointsMin
        // of 0 alone keeps entries with zero or positive Points and drops negative ones.
        // rewardPointType, relatedOrderId and appUserId are exact matches, and no condition reads
        // AppUser, so the join never narrows the rows.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.RewardPointsHistory.Message.Contains(filterText))
            .WhereIf(pointsMin.HasValue, e => e.RewardPointsHistory.Points >= pointsMin.Value)
            .WhereIf(pointsMax.HasValue, e => e.RewardPointsHistory.Points <= pointsMax.Value)
            .WhereIf(pointsBalanceMin.HasValue, e => e.RewardPointsHistory.PointsBalance >= pointsBalanceMin.Value)
            .WhereIf(pointsBalanceMax.HasValue, e => e.RewardPointsHistory.PointsBalance <= pointsBalanceMax.Value)
            .WhereIf(usedAmountMin.HasValue, e => e.RewardPointsHistory.UsedAmount >= usedAmountMin.Value)
            .WhereIf(usedAmountMax.HasValue, e => e.RewardPointsHistory.UsedAmount <= usedAmountMax.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(message), e => e.RewardPointsHistory.Message.Contains(message))
            .WhereIf(endDateMin.HasValue, e => e.RewardPointsHistory.EndDate >= endDateMin.Value)
            .WhereIf(endDateMax.HasValue, e => e.RewardPointsHistory.EndDate <= endDateMax.Value)
            .WhereIf(validPointsMin.HasValue, e => e.RewardPointsHistory.ValidPoints >= validPointsMin.Value)
            .WhereIf(validPointsMax.HasValue, e => e.RewardPointsHistory.ValidPoints <= validPointsMax.Value)
            .WhereIf(relatedOrderId.HasValue, e => e.RewardPointsHistory.RelatedOrderId == relatedOrderId)
            .WhereIf(createdOnTimeMin.HasValue, e => e.RewardPointsHistory.CreatedOnTime >= createdOnTimeMin.Value)
            .WhereIf(createdOnTimeMax.HasValue, e => e.RewardPointsHistory.CreatedOnTime <= createdOnTimeMax.Value)
            .WhereIf(rewardPointType.HasValue, e => e.RewardPointsHistory.RewardPointType == rewardPointType)
            .WhereIf(appUserId.HasValue, e => e.RewardPointsHistory.AppUserId == appUserId);
    }
}
