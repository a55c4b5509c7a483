/*
 * Output for one referral with its user and category, plus its cumulative settled amount and a
 * maximum settlement amount.
 */
using Volo.Abp.Identity;

namespace Zaltavan.School.Referrals;

public class ReferralWithNavigationPropertiesDto
{
    public ReferralDto Referral { get; set; }

    public IdentityUserDto AppUser { get; set; }

    public ReferralCategoryDto ReferralCategory { get; set; }

    public decimal CumulativeSettlementAmount { get; set; }

    public decimal MaximumSettlementAmount { get; set; }
}
