/*
 * Pairs a referral entity with its Identity user and its category entity.
 */
using Volo.Abp.Identity;

namespace Zaltavan.School.Referrals;

public class ReferralWithNavigationProperties
{
    public Referral Referral { get; set; }

    public IdentityUser AppUser { get; set; }

    public ReferralCategory ReferralCategory { get; set; }
}
