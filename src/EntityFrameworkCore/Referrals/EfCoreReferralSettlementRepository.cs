/*
 * Queries ReferralSettlement rows together with the Referral each one settles.
 * GetQueryForNavigationPropertiesAsync left-joins settlements to referrals, and the id lookup, the
 * paged list and the count all read from it. The list and count share ApplyFilter, so their filter
 * arguments line up one for one, and only the list applies ordering and paging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.FM.Payments;
using Zaltavan.School.Referrals;

namespace Zaltavan.School.EntityFrameworkCore.Referrals;

public class EfCoreReferralSettlementRepository : EfCoreRepository<SchoolDbContext, ReferralSettlement, Guid>, IReferralSettlementRepository
{
    public EfCoreReferralSettlementRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<ReferralSettlementWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
    {
        // Yields null rather than throwing when the id matches no settlement.
        return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.ReferralSettlement.Id == id);
    }

    /// <summary>
    /// Every argument is optional, and null or whitespace values add no condition. With
    /// maxResultCount defaulting to int.MaxValue, a call with no arguments returns all settlements.
    /// </summary>
    public virtual async Task<List<ReferralSettlementWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string settlementNumber = null,
        decimal? settlementAmountMin = null, decimal? settlementAmountMax = null, decimal? refundedAmountMin = null, decimal? refundedAmountMax = null,
        PaymentStatus? paymentState = null, Guid? paymentMethodId = null, DateTime? paidTimeMin = null, DateTime? paidTimeMax = null, string description = null, Guid? referralId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
    {
        var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, settlementNumber, settlementAmountMin, settlementAmountMax, refundedAmountMin, refundedAmountMax,
            paymentState, paymentMethodId, paidTimeMin, paidTimeMax, description, referralId);
        // The default order is SettlementNumber descending. SettlementNumber is text, searched
        // with Contains below, so the order compares characters rather than numeric value: in this
        // descending order "9" comes before "10".
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "ReferralSettlement." + nameof(ReferralSettlement.SettlementNumber) + " desc" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync();
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string settlementNumber = null,
        decimal? settlementAmountMin = null, decimal? settlementAmountMax = null, decimal? refundedAmountMin = null, decimal? refundedAmountMax = null,
        PaymentStatus? paymentState = null, Guid? paymentMethodId = null, DateTime? paidTimeMin = null, DateTime? paidTimeMax = null, string description = null, Guid? referralId = null)
    {
        // Counts the same filtered, joined rows as the list. There is one row per settlement,
        // because the join matches on the referral's key and DefaultIfEmpty keeps unmatched
        // settlements.
        return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, settlementNumber, settlementAmountMin, settlementAmountMax, refundedAmountMin, refundedAmountMax,
            paymentState, paymentMethodId, paidTimeMin, paidTimeMax, description, referralId).LongCountAsync();
    }

    protected virtual async Task<IQueryable<ReferralSettlementWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
    {
        var dbContext = await GetDbContextAsync();
        // DefaultIfEmpty makes this a left join, so a settlement whose ReferralId matches no
        // referral still appears, with Referral null.
        return from referralSettlement in await GetQueryableAsync()
               join referral in dbContext.Set<Referral>() on referralSettlement.ReferralId equals referral.Id into referrals
               from referral in referrals.DefaultIfEmpty()
               select new ReferralSettlementWithNavigationProperties { ReferralSettlement = referralSettlement, Referral = referral };
    }

    protected virtual IQueryable<ReferralSettlementWithNavigationProperties> ApplyFilter(IQueryable<ReferralSettlementWithNavigationProperties> query, string filterText, string settlementNumber,
        decimal? settlementAmountMin, decimal? settlementAmountMax, decimal? refundedAmountMin, decimal? refundedAmountMax,
        PaymentStatus? paymentState, Guid? paymentMethodId, DateTime? paidTimeMin, DateTime? paidTimeMax, string description, Guid? referralId)
    {
        // filterText matches SettlementNumber or Description, and every other argument adds an AND
        // condition only when set. Amount and paid-time bounds are inclusive, so a
        // settlementAmountMin and settlementAmountMax of 100 keep only settlements of exactly 100.
        // paymentState is an exact PaymentStatus match, and paymentMethodId and referralId are
        // exact id matches.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.ReferralSettlement.SettlementNumber.Contains(filterText) || e.ReferralSettlement.Description.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(settlementNumber), e => e.ReferralSettlement.SettlementNumber.Contains(settlementNumber))
            .WhereIf(settlementAmountMin.HasValue, e => e.ReferralSettlement.SettlementAmount >= settlementAmountMin.Value)
            .WhereIf(settlementAmountMax.HasValue, e => e.ReferralSettlement.SettlementAmount <= settlementAmountMax.Value)
            .WhereIf(refundedAmountMin.HasValue, e => e.ReferralSettlement.RefundedAmount >= refundedAmountMin.Value)
            .WhereIf(refundedAmountMax.HasValue, e => e.ReferralSettlement.RefundedAmount <= refundedAmountMax.Value)
            .WhereIf(paymentState.HasValue, e => e.ReferralSettlement.PaymentState == paymentState.Value)
            .WhereIf(paymentMethodId.HasValue, e => e.ReferralSettlement.PaymentMethodId == paymentMethodId)
            .WhereIf(paidTimeMin.HasValue, e => e.ReferralSettlement.PaidTime >= paidTimeMin.Value)
            .WhereIf(paidTimeMax.HasValue, e => e.ReferralSettlement.PaidTime <= paidTimeMax.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.ReferralSettlement.Description.Contains(description))
            .WhereIf(referralId.HasValue, e => e.ReferralSettlement.ReferralId == referralId);
    }
}
