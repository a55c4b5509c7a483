/*
 * Referral persistence that adds two reads joining related entities, one by id and one filtered
 * and paged list, plus a count over the same filters. The filter parameters follow the order of
 * GetReferralsInput's members: text, key result, the three progress values, progress state,
 * proportion, point, basic amount, referrer, name, type, settlement state, linked ids and creation
 * time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Referrals;

public interface IReferralRepository : IRepository<Referral, Guid>
{
    Task<ReferralWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

    /// <summary>
    /// This method takes 24 optional filters before sorting and paging, and many adjacent ones
    /// share a type. Passing them by name avoids a positional swap such as progressCurrentValueMin
    /// and progressCurrentValueMax, which would compile without error. The defaults, skip 0 and
    /// take int.MaxValue, return every matching row.
    /// </summary>
    Task<List<ReferralWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string keyResult = null,
        decimal? progressInitialValueMin = null, decimal? progressInitialValueMax = null, decimal? progressCurrentValueMin = null, decimal? progressCurrentValueMax = null,
        decimal? progressTargetValueMin = null, decimal? progressTargetValueMax = null, int? progressState = null, decimal? proportionMin = null, decimal? proportionMax = null,
        int? pointMin = null, int? pointMax = null, decimal? basicAmountMin = null, decimal? basicAmountMax = null, Guid? referrerId = null, string referralName = null,
        ReferralType? referralType = null, int? settlementState = null, Guid? studentId = null, Guid? appUserId = null, Guid? referralCategoryId = null,
        DateTime? creationTimeMin = null, DateTime? creationTimeMax = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

    /// <summary>
    /// Takes the same 24 filters in the same order, without sorting or paging. Passing the list
    /// call's filter arguments unchanged therefore counts exactly the rows that list pages through.
    /// </summary>
    Task<long> GetCountAsync(string filterText = null, string keyResult = null,
        decimal? progressInitialValueMin = null, decimal? progressInitialValueMax = null, decimal? progressCurrentValueMin = null, decimal? progressCurrentValueMax = null,
        decimal? progressTargetValueMin = null, decimal? progressTargetValueMax = null, int? progressState = null, decimal? proportionMin = null, decimal? proportionMax = null,
        int? pointMin = null, int? pointMax = null, decimal? basicAmountMin = null, decimal? basicAmountMax = null, Guid? referrerId = null, string referralName = null,
        ReferralType? referralType = null, int? settlementState = null, Guid? studentId = null, Guid? appUserId = null, Guid? referralCategoryId = null,
        DateTime? creationTimeMin = null, DateTime? creationTimeMax = null);
}
