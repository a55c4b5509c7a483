/*
 * Input for creating a referral. It holds the tracked key result with its initial, current and
 * target progress values, the reward terms, and optional links to the referrer, student, user and
 * category.
 */
using System;

namespace Zaltavan.School.Referrals;

public class ReferralCreateDto
{
    public string KeyResult { get; set; }
    public decimal ProgressInitialValue { get; set; }
    public decimal ProgressCurrentValue { get; set; }
    public decimal ProgressTargetValue { get; set; }
    public int ProgressState { get; set; }
    public decimal Proportion { get; set; }
    public int Point { get; set; }
    public decimal BasicAmount { get; set; }
    public Guid? ReferrerId { get; set; }
    public string ReferralName { get; set; }
    public ReferralType ReferralType { get; set; }
    public int SettlementState { get; set; }
    public Guid? StudentId { get; set; }
    public Guid? AppUserId { get; set; }
    public Guid? ReferralCategoryId { get; set; }
}
