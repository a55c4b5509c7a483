/*
 * Returns a settlement to clients with its id, number, amounts, payment state and method, paid
 * time, description and referral link.
 */
using System;
using Volo.Abp.Application.Dtos;
using Zaltavan.FM.Payments;

namespace Zaltavan.School.Referrals;

public class ReferralSettlementDto : EntityDto<Guid>
{
    public string SettlementNumber { get; set; }
    public decimal? SettlementAmount { get; set; }
    public decimal? RefundedAmount { get; set; }
    public PaymentStatus PaymentState { get; set; }
    public Guid? PaymentMethodId { get; set; }
    public DateTime? PaidTime { get; set; }
    public string Description { get; set; }
    public Guid? ReferralId { get; set; }
}
