/*
 * CRUD contract for referral categories: a paged, filtered list, a read by id, delete, create and
 * update.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zaltavan.School.Referrals;

public interface IReferralCategoryAppService : IApplicationService
{
    Task<PagedResultDto<ReferralCategoryDto>> GetListAsync(GetReferralCategoriesInput input);
    Task<ReferralCategoryDto> GetAsync(Guid id);
    Task DeleteAsync(Guid id);
    Task<ReferralCategoryDto> CreateAsync(ReferralCategoryCreateDto input);
    Task<ReferralCategoryDto> UpdateAsync(Guid id, ReferralCategoryUpdateDto input);
}
