/*
 * Settlement note persistence that adds joined reads by id and by filtered list, plus a count over
 * the same filters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Referrals;

public interface IReferralSettlementNoteRepository : IRepository<ReferralSettlementNote, Guid>
{
    Task<ReferralSettlementNoteWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

    /// <summary>
    /// Filters are text, note and owning settlement. With the defaults, skip 0 and take
    /// int.MaxValue, all matching notes are returned.
    /// </summary>
    Task<List<ReferralSettlementNoteWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string note = null, Guid? referralSettlementId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

    Task<long> GetCountAsync(string filterText = null, string note = null, Guid? referralSettlementId = null);
}
