/*
 * Output for one settlement row: the settlement and its referral as DTOs, plus an account-check
 * flag, a charge item's id, number and description, and the payment method's name.
 */
using System;

namespace Zaltavan.School.Referrals;

public class ReferralSettlementWithNavigationPropertiesDto
{
    public ReferralSettlementDto ReferralSettlement { get; set; }

    public ReferralDto Referral { get; set; }

    public bool IsAccountChecked { get; set; }

    public string ChargeItemNumber { get; set; }

    public string ChargeItemDescription { get; set; }

    public Guid? ChargeItemId { get; set; }

    public string PaymentMethodName { get; set; }
}
