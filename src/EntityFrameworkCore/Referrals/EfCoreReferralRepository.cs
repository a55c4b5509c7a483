/*
 * Serves Referral queries that also carry each referral's ReferralCategory.
 * GetQueryForNavigationPropertiesAsync builds a left join from referrals to categories, and every
 * read method starts from it. The single-item lookup filters the join by Id, while the list and
 * count paths run the same ApplyFilter over it and the list then sorts and pages. Because results
 * are ReferralWithNavigationProperties rows rather than Referral entities, sorting and filters
 * reach fields through the Referral or ReferralCategory member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.Referrals;

namespace Zaltavan.School.EntityFrameworkCore.Referrals;

public class EfCoreReferralRepository : EfCoreRepository<SchoolDbContext, Referral, Guid>, IReferralRepository
{
    public EfCoreReferralRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<ReferralWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
    {
        // Returns null when no referral has this id, since FirstOrDefaultAsync is used and nothing
        // here throws.
        return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.Referral.Id == id);
    }

    /// <summary>
    /// Every filter argument is optional, and leaving one null removes that condition rather than
    /// matching rows whose column is null.
    /// </summary>
    public virtual async Task<List<ReferralWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string keyResult = null,
        decimal? progressInitialValueMin = null, decimal? progressInitialValueMax = null, decimal? progressCurrentValueMin = null, decimal? progressCurrentValueMax = null,
        decimal? progressTargetValueMin = null, decimal? progressTargetValueMax = null, int? progressState = null, decimal? proportionMin = null, decimal? proportionMax = null,
        int? pointMin = null, int? pointMax = null, decimal? basicAmountMin = null, decimal? basicAmountMax = null, Guid? referrerId = null, string referralName = null,
        ReferralType? referralType = null, int? settlementState = null, Guid? studentId = null, Guid? appUserId = null, Guid? referralCategoryId = null,
        DateTime? creationTimeMin = null, DateTime? creationTimeMax = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
    {
        var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, keyResult, progressInitialValueMin, progressInitialValueMax, progressCurrentValueMin, progressCurrentValueMax,
            progressTargetValueMin, progressTargetValueMax, progressState, proportionMin, proportionMax, pointMin, pointMax, basicAmountMin, basicAmountMax, referrerId, referralName,
            referralType, settlementState, studentId, appUserId, referralCategoryId, creationTimeMin, creationTimeMax);
        // The default order is Referral.CreationTime newest first. A caller's sorting string is
        // parsed against the wrapper row, so it needs the Referral. or ReferralCategory. prefix,
        // as in Referral.Point desc; a bare Point names no property of that row.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Referral." + nameof(Referral.CreationTime) + " desc" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync();
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string keyResult = null,
        decimal? progressInitialValueMin = null, decimal? progressInitialValueMax = null, decimal? progressCurrentValueMin = null, decimal? progressCurrentValueMax = null,
        decimal? progressTargetValueMin = null, decimal? progressTargetValueMax = null, int? progressState = null, decimal? proportionMin = null, decimal? proportionMax = null,
        int? pointMin = null, int? pointMax = null, decimal? basicAmountMin = null, decimal? basicAmountMax = null, Guid? referrerId = null, string referralName = null,
        ReferralType? referralType = null, int? settlementState = null, Guid? studentId = null, Guid? appUserId = null, Guid? referralCategoryId = null,
        DateTime? creationTimeMin = null, DateTime? creationTimeMax = null)
    {
        // Counts over the same joined query. The join matches on the category's key and
        // DefaultIfEmpty keeps unmatched referrals, so each referral yields exactly one row and
        // the count equals the number of matching referrals.
        return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, keyResult, progressInitialValueMin, progressInitialValueMax, progressCurrentValueMin, progressCurrentValueMax,
            progressTargetValueMin, progressTargetValueMax, progressState, proportionMin, proportionMax, pointMin, pointMax, basicAmountMin, basicAmountMax, referrerId, referralName,
            referralType, settlementState, studentId, appUserId, referralCategoryId, creationTimeMin, creationTimeMax).LongCountAsync();
    }

    protected virtual async Task<IQueryable<ReferralWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
    {
        var dbContext = await GetDbContextAsync();
        // DefaultIfEmpty makes this a left outer join. A referral whose ReferralCategoryId matches
        // no category gets a null ReferralCategory instead of being dropped, so lists and counts
        // still include it.
        return from referral in await GetQueryableAsync()
               join referralCategory in dbContext.Set<ReferralCategory>() on referral.ReferralCategoryId equals referralCategory.Id into referralCategories
               from referralCategory in referralCategories.DefaultIfEmpty()
               select new ReferralWithNavigationProperties { Referral = referral, ReferralCategory = referralCategory };
    }

    protected virtual IQueryable<ReferralWithNavigationProperties> ApplyFilter(IQueryable<ReferralWithNavigationProperties> query, string filterText, string keyResult,
        decimal? progressInitialValueMin, decimal? progressInitialValueMax, decimal? progressCurrentValueMin, decimal? progressCurrentValueMax,
        decimal? progressTargetValueMin, decimal? progressTargetValueMax, int? progressState, decimal? proportionMin, decimal? proportionMax,
        int? pointMin, int? pointMax, decimal? basicAmountMin, decimal? basicAmountMax, Guid? referrerId, string referralName,
        ReferralType? referralType, int? settlementState, Guid? studentId, Guid? appUserId, Guid? referralCategoryId, DateTime? creationTimeMin, DateTime? creationTimeMax)
    {
        // filterText searches only KeyResult and ReferralName. The numeric pairs are inclusive
        // bounds, each applied on its own, so a progressCurrentValueMin of 10 with no max keeps
        // every row at 10 or above. The Guid filters compare the nullable argument directly, which
        // after the HasValue check acts as an exact id match, and progressState and
        // settlementState are exact integer matches. No condition reads ReferralCategory, so the
        // join never narrows the result.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Referral.KeyResult.Contains(filterText) || e.Referral.ReferralName.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(keyResult), e => e.Referral.KeyResult.Contains(keyResult))
            .WhereIf(progressInitialValueMin.HasValue, e => e.Referral.ProgressInitialValue >= progressInitialValueMin.Value)
            .WhereIf(progressInitialValueMax.HasValue, e => e.Referral.ProgressInitialValue <= progressInitialValueMax.Value)
            .WhereIf(progressCurrentValueMin.HasValue, e => e.Referral.ProgressCurrentValue >= progressCurrentValueMin.Value)
            .WhereIf(progressCurrentValueMax.HasValue, e => e.Referral.ProgressCurrentValue <= progressCurrentValueMax.Value)
            .WhereIf(progressTargetValueMin.HasValue, e => e.Referral.ProgressTargetValue >= progressTargetValueMin.Value)
            .WhereIf(progressTargetValueMax.HasValue, e => e.Referral.ProgressTargetValue <= progressTargetValueMax.Value)
            .WhereIf(progressState.HasValue, e => e.Referral.ProgressState == progressState.Value)
            .WhereIf(proportionMin.HasValue, e => e.Referral.Proportion >= proportionMin.Value)
            .WhereIf(proportionMax.HasValue, e => e.Referral.Proportion <= proportionMax.Value)
            .WhereIf(pointMin.HasValue, e => e.Referral.Point >= pointMin.Value)
            .WhereIf(pointMax.HasValue, e => e.Referral.Point <= pointMax.Value)
            .WhereIf(basicAmountMin.HasValue, e => e.Referral.BasicAmount >= basicAmountMin.Value)
            .WhereIf(basicAmountMax.HasValue, e => e.Referral.BasicAmount <= basicAmountMax.Value)
            .WhereIf(referrerId.HasValue, e => e.Referral.ReferrerId == referrerId)
            .WhereIf(!string.IsNullOrWhiteSpace(referralName), e => e.Referral.ReferralName.Contains(referralName))
            .WhereIf(referralType.HasValue, e => e.Referral.ReferralType == referralType.Value)
            .WhereIf(settlementState.HasValue, e => e.Referral.SettlementState == settlementState.Value)
            .WhereIf(studentId.HasValue, e => e.Referral.StudentId == studentId)
            .WhereIf(appUserId.HasValue, e => e.Referral.AppUserId == appUserId)
            .WhereIf(referralCategoryId.HasValue, e => e.Referral.ReferralCategoryId == referralCategoryId)
            .WhereIf(creationTimeMin.HasValue, e => e.Referral.CreationTime >= creationTimeMin.Value)
            .WhereIf(creationTimeMax.HasValue, e => e.Referral.CreationTime <= creationTimeMax.Value);
    }
}
