/*
 * Input for recording a settlement against a referral; it has no SettlementNumber or PaidTime,
 * which the entity and output carry.
 */
using System;
using Zaltavan.FM.Payments;

namespace Zaltavan.School.Referrals;

public class ReferralSettlementCreateDto
{
    public decimal? SettlementAmount { get; set; }
    public decimal? RefundedAmount { get; set; }
    public PaymentStatus PaymentState { get; set; }
    public Guid? PaymentMethodId { get; set; }
    public string Description { get; set; }
    public Guid? ReferralId { get; set; }
}
