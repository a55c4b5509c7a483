/*
 * Referral settlement persistence that adds joined reads by id and by filtered list, plus a count
 * over the same filters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;
using Zaltavan.FM.Payments;

namespace Zaltavan.School.Referrals;

public interface IReferralSettlementRepository : IRepository<ReferralSettlement, Guid>
{
    Task<ReferralSettlementWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

    /// <summary>
    /// The filter order matches GetReferralSettlementsInput: number, settlement and refunded amount
    /// ranges, payment state and method, paid time range, description and referral. Paging defaults
    /// to skip 0 and take int.MaxValue, so there is no row cap.
    /// </summary>
    Task<List<ReferralSettlementWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string settlementNumber = null,
        decimal? settlementAmountMin = null, decimal? settlementAmountMax = null, decimal? refundedAmountMin = null, decimal? refundedAmountMax = null,
        PaymentStatus? paymentState = null, Guid? paymentMethodId = null, DateTime? paidTimeMin = null, DateTime? paidTimeMax = null, string description = null, Guid? referralId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

    /// <summary>
    /// Takes the list's filters without sorting or paging, so the same arguments give the total for
    /// the rows that list pages through.
    /// </summary>
    Task<long> GetCountAsync(string filterText = null, string settlementNumber = null,
        decimal? settlementAmountMin = null, decimal? settlementAmountMax = null, decimal? refundedAmountMin = null, decimal? refundedAmountMax = null,
        PaymentStatus? paymentState = null, Guid? paymentMethodId = null, DateTime? paidTimeMin = null, DateTime? paidTimeMax = null, string description = null, Guid? referralId = null);
}
