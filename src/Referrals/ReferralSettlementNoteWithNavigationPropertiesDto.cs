/*
 * Output counterpart of the note pairing, holding both the note and the settlement as DTOs.
 */
namespace Zaltavan.School.Referrals;

public class ReferralSettlementNoteWithNavigationPropertiesDto
{
    public ReferralSettlementNoteDto ReferralSettlementNote { get; set; }

    public ReferralSettlementDto ReferralSettlement { get; set; }
}
