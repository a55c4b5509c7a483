/*
 * Paged, sorted query for referral categories whose fields mirror IReferralCategoryRepository's
 * filters. ReferralType and IsActive are nullable so each can be left unset, and DisplayOrder is
 * bounded by a Min/Max pair.
 */
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Referrals;

public class GetReferralCategoriesInput : PagedAndSortedResultRequestDto
{
    public string FilterText { get; set; }
    public string Name { get; set; }
    public string Alias { get; set; }
    public string DisplayName { get; set; }
    public string Code { get; set; }
    public string Description { get; set; }
    public ReferralType? ReferralType { get; set; }
    public bool? IsActive { get; set; }
    public int? DisplayOrderMin { get; set; }
    public int? DisplayOrderMax { get; set; }
}
