/*
 * Pairs a settlement note entity with the settlement entity it points to.
 */
namespace Zaltavan.School.Referrals;

public class ReferralSettlementNoteWithNavigationProperties
{
    public ReferralSettlementNote ReferralSettlementNote { get; set; }

    public ReferralSettlement ReferralSettlement { get; set; }
}
