/*
 * Routes referral requests under api/app/referrals to IReferralAppService. The actions cover paged
 * listing, a settlement summary, reads with and without related records, and three lookups for
 * pickers, as well as create, update and delete. Each action returns the service task as is. The
 * only state is the injected service.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Referrals;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Controllers.Referrals;

[RemoteService]
[Area("app")]
[ControllerName("Referral")]
[Route("api/app/referrals")]
public class ReferralController : AbpController, IReferralAppService
{
    protected IReferralAppService _referralAppService;

    public ReferralController(IReferralAppService referralAppService)
    {
        _referralAppService = referralAppService;
    }

    /// <summary>
    /// The list returns rows with navigation data, while GetAsync returns the plain ReferralDto.
    /// </summary>
    [HttpGet]
    public virtual Task<PagedResultDto<ReferralWithNavigationPropertiesDto>> GetListAsync(GetReferralsInput input)
    {
        return _referralAppService.GetListAsync(input);
    }

    /// <summary>
    /// The summary takes the same GetReferralsInput as GetListAsync, so one set of query parameters
    /// can drive both the page of referrals and its summary.
    /// </summary>
    [HttpGet]
    [Route("settlement-summary")]
    public virtual Task<ReferralSettlementSummaryDto> GetSettlementSummaryAsync(GetReferralsInput input)
    {
        return _referralAppService.GetSettlementSummaryAsync(input);
    }

    [HttpGet]
    [Route("with-navigation-properties/{id}")]
    public virtual Task<ReferralWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return _referralAppService.GetWithNavigationPropertiesAsync(id);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<ReferralDto> GetAsync(Guid id)
    {
        return _referralAppService.GetAsync(id);
    }

    [HttpGet]
    [Route("student-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetStudentLookupAsync(LookupRequestDto input)
    {
        return _referralAppService.GetStudentLookupAsync(input);
    }

    [HttpGet]
    [Route("app-user-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input)
    {
        return _referralAppService.GetAppUserLookupAsync(input);
    }

    /// <summary>
    /// Unlike the student and app-user lookups, which take LookupRequestDto, this action binds
    /// ReferralCategoryLookupRequestDto from the query string.
    /// </summary>
    [HttpGet]
    [Route("referral-category-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetReferralCategoryLookupAsync(ReferralCategoryLookupRequestDto input)
    {
        return _referralAppService.GetReferralCategoryLookupAsync(input);
    }

    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _referralAppService.DeleteAsync(id);
    }

    /// <summary>
    /// POST and PUT share paths with the GET and DELETE actions, and the HTTP verb picks the
    /// action.
    /// </summary>
    [HttpPost]
    public virtual Task<ReferralDto> CreateAsync(ReferralCreateDto input)
    {
        return _referralAppService.CreateAsync(input);
    }

    [HttpPut]
    [Route("{id}")]
    public virtual Task<ReferralDto> UpdateAsync(Guid id, ReferralUpdateDto input)
    {
        return _referralAppService.UpdateAsync(id, input);
    }
}
