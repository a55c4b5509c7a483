/*
 * Event payload for a newly created settlement, carrying tenant, referral, amount, number, payment
 * state and method, and the creating user.
 */
using System;
using Zaltavan.FM.Payments;

namespace Zaltavan.School.Referrals;

public class ReferralSettlementCreatedEto
{
    public Guid? TenantId { get; set; }
    public Guid ReferralId { get; set; }
    public decimal? SettlementAmount { get; set; }
    public string SettlementNumber { get; set; }
    public PaymentStatus PaymentState { get; set; }
    public Guid? PaymentMethodId { get; set; }
    public Guid? CreatorUserId { get; set; }
}
