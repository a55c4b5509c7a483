/*
 * Pairs a settlement entity with its referral entity.
 */
namespace Zaltavan.School.Referrals;

public class ReferralSettlementWithNavigationProperties
{
    public ReferralSettlement ReferralSettlement { get; set; }

    public Referral Referral { get; set; }
}
