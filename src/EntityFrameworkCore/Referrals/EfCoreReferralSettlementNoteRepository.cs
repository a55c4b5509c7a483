/*
 * Queries ReferralSettlementNote rows paired with the ReferralSettlement each belongs to. Lists
 * and counts share the left-joined query and ApplyFilter, so a page and its total agree. The
 * single lookup uses the same join and returns null when the id is absent.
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

public class EfCoreReferralSettlementNoteRepository : EfCoreRepository<SchoolDbContext, ReferralSettlementNote, Guid>, IReferralSettlementNoteRepository
{
    public EfCoreReferralSettlementNoteRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<ReferralSettlementNoteWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
    {
        return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.ReferralSettlementNote.Id == id);
    }

    public virtual async Task<List<ReferralSettlementNoteWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string note = null, Guid? referralSettlementId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
    {
        var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, note, referralSettlementId);
        // The default order is ReferralSettlementNote.CreationTime newest first. Custom sorting
        // strings need the ReferralSettlementNote. or ReferralSettlement. prefix because rows are
        // the wrapper type.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "ReferralSettlementNote." + nameof(ReferralSettlementNote.CreationTime) + " desc" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync();
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string note = null, Guid? referralSettlementId = null)
    {
        return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, note, referralSettlementId).LongCountAsync();
    }

    protected virtual async Task<IQueryable<ReferralSettlementNoteWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
    {
        var dbContext = await GetDbContextAsync();
        // DefaultIfEmpty keeps notes whose ReferralSettlementId matches no settlement, with
        // ReferralSettlement left null.
        return from referralSettlementNote in await GetQueryableAsync()
               join referralSettlement in dbContext.Set<ReferralSettlement>() on referralSettlementNote.ReferralSettlementId equals referralSettlement.Id into referralSettlements
               from referralSettlement in referralSettlements.DefaultIfEmpty()
               select new ReferralSettlementNoteWithNavigationProperties { ReferralSettlementNote = referralSettlementNote, ReferralSettlement = referralSettlement };
    }

    protected virtual IQueryable<ReferralSettlementNoteWithNavigationProperties> ApplyFilter(IQueryable<ReferralSettlementNoteWithNavigationProperties> query, string filterText, string note, Guid? referralSettlementId)
    {
        // filterText and note both test Note with Contains, so giving both requires the note to
        // contain each string: filterText "paid" with note "late" keeps "paid late" but drops
        // "paid". referralSettlementId narrows the rows to one settlement's notes only when it is
        // set.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.ReferralSettlementNote.Note.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(note), e => e.ReferralSettlementNote.Note.Contains(note))
            .WhereIf(referralSettlementId.HasValue, e => e.ReferralSettlementNote.ReferralSettlementId == referralSettlementId);
    }
}
