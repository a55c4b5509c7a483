/*
 * Manages referral categories: filtered paged listing, lookup by id, and create, update and
 * delete, each mapping between ReferralCategory entities and DTOs through ObjectMapper. Listing
 * runs a count query and a page query with the same filters. Writes need the Create, Edit or
 * Delete policy on top of the class-wide School.ReferralCategories one.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Referrals;

/// <summary>
/// Not exposed automatically as a remote API; every method needs the School.ReferralCategories
/// policy.
/// </summary>
[RemoteService(IsEnabled = false)]
[Authorize("School.ReferralCategories")]
public class ReferralCategoryAppService : ApplicationService, IReferralCategoryAppService
{
    private readonly IReferralCategoryRepository _referralCategoryRepository;

    public ReferralCategoryAppService(IReferralCategoryRepository referralCategoryRepository)
    {
        _referralCategoryRepository = referralCategoryRepository;
    }

    public virtual async Task<PagedResultDto<ReferralCategoryDto>> GetListAsync(GetReferralCategoriesInput input)
    {
        // The same filters go to the count and the page query, so TotalCount counts every match
        // while Items holds only the requested page.
        var totalCount = await _referralCategoryRepository.GetCountAsync(input.FilterText, input.Name, input.Alias, input.DisplayName, input.Code, input.Description, input.ReferralType, input.IsActive, input.DisplayOrderMin, input.DisplayOrderMax);
        var items = await _referralCategoryRepository.GetListAsync(input.FilterText, input.Name, input.Alias, input.DisplayName, input.Code, input.Description, input.ReferralType, input.IsActive, input.DisplayOrderMin, input.DisplayOrderMax, input.Sorting, input.MaxResultCount, input.SkipCount);

        return new PagedResultDto<ReferralCategoryDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<ReferralCategory>, List<ReferralCategoryDto>>(items)
        };
    }

    public virtual async Task<ReferralCategoryDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<ReferralCategory, ReferralCategoryDto>(await _referralCategoryRepository.GetAsync(id));
    }

    [Authorize("School.ReferralCategories.Delete")]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _referralCategoryRepository.DeleteAsync(id);
    }

    [Authorize("School.ReferralCategories.Create")]
    public virtual async Task<ReferralCategoryDto> CreateAsync(ReferralCategoryCreateDto input)
    {
        var referralCategory = ObjectMapper.Map<ReferralCategoryCreateDto, ReferralCategory>(input);
        // The tenant comes from the current context, not from the input, and is set before the
        // immediate autoSave insert.
        referralCategory.TenantId = CurrentTenant.Id;
        referralCategory = await _referralCategoryRepository.InsertAsync(referralCategory, autoSave: true);

        return ObjectMapper.Map<ReferralCategory, ReferralCategoryDto>(referralCategory);
    }

    [Authorize("School.ReferralCategories.Edit")]
    public virtual async Task<ReferralCategoryDto> UpdateAsync(Guid id, ReferralCategoryUpdateDto input)
    {
        // Throws when no category has the id; otherwise the input is mapped onto the loaded entity
        // and saved.
        var referralCategory = await _referralCategoryRepository.GetAsync(id);
        ObjectMapper.Map(input, referralCategory);
        referralCategory = await _referralCategoryRepository.UpdateAsync(referralCategory);

        return ObjectMapper.Map<ReferralCategory, ReferralCategoryDto>(referralCategory);
    }
}
