/*
 * Paged, sorted query for referral settlements whose fields match IReferralSettlementRepository's
 * filters. Amounts and paid time come as Min/Max pairs, PaymentState uses PaymentStatus from
 * Zaltavan.FM.Payments, and ReferralId narrows the query to one referral.
 */
using System;
using Volo.Abp.Application.Dtos;
using Zaltavan.FM.Payments;

namespace Zaltavan.School.Referrals;

public class GetReferralSettlementsInput : PagedAndSortedResultRequestDto
{
    public string FilterText { get; set; }
    public string SettlementNumber { get; set; }
    public decimal? SettlementAmountMin { get; set; }
    public decimal? SettlementAmountMax { get; set; }
    public decimal? RefundedAmountMin { get; set; }
    public decimal? RefundedAmountMax { get; set; }
    public PaymentStatus? PaymentState { get; set; }
    public Guid? PaymentMethodId { get; set; }
    public DateTime? PaidTimeMin { get; set; }
    public DateTime? PaidTimeMax { get; set; }
    public string Description { get; set; }
    public Guid? ReferralId { get; set; }
}
