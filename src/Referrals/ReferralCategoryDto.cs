/*
 * Returns a referral category to clients with its Guid id and the same fields as the create and
 * update inputs.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Referrals;

public class ReferralCategoryDto : EntityDto<Guid>
{
    public string Name { get; set; }
    public string Alias { get; set; }
    public string DisplayName { get; set; }
    public string Code { get; set; }
    public string Description { get; set; }
    public ReferralType ReferralType { get; set; }
    public bool IsActive { get; set; }
    public int DisplayOrder { get; set; }
}
