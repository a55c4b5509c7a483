/*
 * Settlement totals: the settled and accrued amounts plus the balance still due.
 */
namespace Zaltavan.School.Referrals;

public class ReferralSettlementSummaryDto
{
    public decimal SettledAmount { get; set; }
    public decimal AccruedAmount { get; set; }
    public decimal BalanceDue { get; set; }
}
