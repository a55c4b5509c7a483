/*
 * Lookup request for referral categories that can be narrowed to one ReferralType.
 */
using Zaltavan.School.Shared;

namespace Zaltavan.School.Referrals;

public class ReferralCategoryLookupRequestDto : LookupRequestDto
{
    public ReferralType? ReferralType { get; set; }
}
