/*
 * Forwards create, read, update, delete and paged list requests for referral categories under
 * api/app/referral-categories to IReferralCategoryAppService without adding any logic.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Referrals;

namespace Zaltavan.School.Controllers.Referrals;

[RemoteService]
[Area("app")]
[ControllerName("ReferralCategory")]
[Route("api/app/referral-categories")]
public class ReferralCategoryController : AbpController, IReferralCategoryAppService
{
    protected IReferralCategoryAppService _referralCategoryAppService;

    public ReferralCategoryController(IReferralCategoryAppService referralCategoryAppService)
    {
        _referralCategoryAppService = referralCategoryAppService;
    }

    /// <summary>
    /// GetReferralCategoriesInput comes from the query string of this GET request.
    /// </summary>
    [HttpGet]
    public virtual Task<PagedResultDto<ReferralCategoryDto>> GetListAsync(GetReferralCategoriesInput input)
    {
        return _referralCategoryAppService.GetListAsync(input);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<ReferralCategoryDto> GetAsync(Guid id)
    {
        return _referralCategoryAppService.GetAsync(id);
    }

    [HttpPost]
    public virtual Task<ReferralCategoryDto> CreateAsync(ReferralCategoryCreateDto input)
    {
        return _referralCategoryAppService.CreateAsync(input);
    }

    /// <summary>
    /// The target record is named by the {id} route value, which travels to the service apart from
    /// the update DTO.
    /// </summary>
    [HttpPut]
    [Route("{id}")]
    public virtual Task<ReferralCategoryDto> UpdateAsync(Guid id, ReferralCategoryUpdateDto input)
    {
        return _referralCategoryAppService.UpdateAsync(id, input);
    }

    /// <summary>
    /// The action returns a plain Task, so the response carries no record.
    /// </summary>
    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _referralCategoryAppService.DeleteAsync(id);
    }
}
