/*
 * Paged, sorted query for referrals, taken by both GetListAsync and GetSettlementSummaryAsync in
 * IReferralAppService. Its members match IReferralRepository's filters in the same order, and the
 * decimal and int measures come as Min/Max pairs.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Referrals;

public class GetReferralsInput : PagedAndSortedResultRequestDto
{
    public string FilterText { get; set; }
    public string KeyResult { get; set; }
    public decimal? ProgressInitialValueMin { get; set; }
    public decimal? ProgressInitialValueMax { get; set; }
    public decimal? ProgressCurrentValueMin { get; set; }
    public decimal? ProgressCurrentValueMax { get; set; }
    public decimal? ProgressTargetValueMin { get; set; }
    public decimal? ProgressTargetValueMax { get; set; }
    /// <summary>
    /// ProgressState and SettlementState are plain ints on Referral too, and here each is a single
    /// nullable value rather than a range.
    /// </summary>
    public int? ProgressState { get; set; }
    public decimal? ProportionMin { get; set; }
    public decimal? ProportionMax { get; set; }
    public int? PointMin { get; set; }
    public int? PointMax { get; set; }
    public decimal? BasicAmountMin { get; set; }
    public decimal? BasicAmountMax { get; set; }
    public Guid? ReferrerId { get; set; }
    public string ReferralName { get; set; }
    public ReferralType? ReferralType { get; set; }
    public int? SettlementState { get; set; }
    public Guid? StudentId { get; set; }
    public Guid? AppUserId { get; set; }
    public Guid? ReferralCategoryId { get; set; }
    /// <summary>
    /// Referral declares no CreationTime of its own; the value comes from its full-audited base
    /// class.
    /// </summary>
    public DateTime? CreationTimeMin { get; set; }
    public DateTime? CreationTimeMax { get; set; }
}
