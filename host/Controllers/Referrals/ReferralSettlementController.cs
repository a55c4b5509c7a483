/*
 * Exposes referral settlements under api/app/referral-settlements through
 * IReferralSettlementAppService. The actions cover paged listing, an Excel export built from the
 * same filter, reads with and without navigation data, a referral lookup, and create, update and
 * delete. Each action forwards its arguments and returns the service task untouched.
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
[ControllerName("ReferralSettlement")]
[Route("api/app/referral-settlements")]
public class ReferralSettlementController : AbpController, IReferralSettlementAppService
{
    protected IReferralSettlementAppService _referralSettlementAppService;

    public ReferralSettlementController(IReferralSettlementAppService referralSettlementAppService)
    {
        _referralSettlementAppService = referralSettlementAppService;
    }

    /// <summary>
    /// Listing and the Excel export share GetReferralSettlementsInput, so a client can reuse its
    /// query string to download what it is viewing.
    /// </summary>
    [HttpGet]
    public virtual Task<PagedResultDto<ReferralSettlementWithNavigationPropertiesDto>> GetListAsync(GetReferralSettlementsInput input)
    {
        return _referralSettlementAppService.GetListAsync(input);
    }

    /// <summary>
    /// The FileDto is produced by the service. Because as-excel-file is a literal segment, it wins
    /// over the {id} route of GetAsync.
    /// </summary>
    [HttpGet]
    [Route("as-excel-file")]
    public virtual Task<FileDto> GetListToExcelAsync(GetReferralSettlementsInput input)
    {
        return _referralSettlementAppService.GetListToExcelAsync(input);
    }

    [HttpGet]
    [Route("with-navigation-properties/{id}")]
    public virtual Task<ReferralSettlementWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return _referralSettlementAppService.GetWithNavigationPropertiesAsync(id);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<ReferralSettlementDto> GetAsync(Guid id)
    {
        return _referralSettlementAppService.GetAsync(id);
    }

    /// <summary>
    /// This lookup returns LookupDto&lt;Guid?&gt;, whose keys are nullable, unlike the Guid-keyed
    /// lookups on the referral controller.
    /// </summary>
    [HttpGet]
    [Route("referral-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid?>>> GetReferralLookupAsync(LookupRequestDto input)
    {
        return _referralSettlementAppService.GetReferralLookupAsync(input);
    }

    /// <summary>
    /// The response carries no body, and failures surface through the returned task.
    /// </summary>
    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _referralSettlementAppService.DeleteAsync(id);
    }

    [HttpPost]
    public virtual Task<ReferralSettlementDto> CreateAsync(ReferralSettlementCreateDto input)
    {
        return _referralSettlementAppService.CreateAsync(input);
    }

    [HttpPut]
    [Route("{id}")]
    public virtual Task<ReferralSettlementDto> UpdateAsync(Guid id, ReferralSettlementUpdateDto input)
    {
        return _referralSettlementAppService.UpdateAsync(id, input);
    }
}
