/*
 * Event payload for a deleted settlement, identifying its tenant, referral and creator.
 */
using System;

namespace Zaltavan.School.Referrals;

public class ReferralSettlementDeletedEto
{
    public Guid? TenantId { get; set; }
    public Guid ReferralId { get; set; }
    public Guid? CreatorUserId { get; set; }
}
