/*
 * Referral category persistence that adds a filtered, paged list and a count taking the same
 * filter arguments to the generic repository.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Referrals;

public interface IReferralCategoryRepository : IRepository<ReferralCategory, Guid>
{
    /// <summary>
    /// The filters cover text, Name, Alias, DisplayName, Code, Description, type, active flag and a
    /// DisplayOrder range. Paging defaults to skip 0 and take int.MaxValue.
    /// </summary>
    Task<List<ReferralCategory>> GetListAsync(string filterText = null, string name = null, string alias = null, string displayName = null, string code = null, string description = null, ReferralType? referralType = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

    Task<long> GetCountAsync(string filterText = null, string name = null, string alias = null, string displayName = null, string code = null, string description = null, ReferralType? referralType = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null);
}
