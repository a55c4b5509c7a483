/*
 * Forwards requests for referral settlement notes under api/app/referral-settlement-notes to
 * IReferralSettlementNoteAppService. The actions cover paged listing, reads with and without
 * navigation data, a settlement lookup, and create, update and delete. The controller keeps only
 * the service reference and passes each result back as the service produced it.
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
[ControllerName("ReferralSettlementNote")]
[Route("api/app/referral-settlement-notes")]
public class ReferralSettlementNoteController : AbpController, IReferralSettlementNoteAppService
{
    protected IReferralSettlementNoteAppService _referralSettlementNoteAppService;

    public ReferralSettlementNoteController(IReferralSettlementNoteAppService referralSettlementNoteAppService)
    {
        _referralSettlementNoteAppService = referralSettlementNoteAppService;
    }

    /// <summary>
    /// GetReferralSettlementNotesInput binds from the query string, and each returned row includes
    /// the related settlement data.
    /// </summary>
    [HttpGet]
    public virtual Task<PagedResultDto<ReferralSettlementNoteWithNavigationPropertiesDto>> GetListAsync(GetReferralSettlementNotesInput input)
    {
        return _referralSettlementNoteAppService.GetListAsync(input);
    }

    [HttpGet]
    [Route("with-navigation-properties/{id}")]
    public virtual Task<ReferralSettlementNoteWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return _referralSettlementNoteAppService.GetWithNavigationPropertiesAsync(id);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<ReferralSettlementNoteDto> GetAsync(Guid id)
    {
        return _referralSettlementNoteAppService.GetAsync(id);
    }

    /// <summary>
    /// As in the settlement controller's referral lookup, keys here are Guid? rather than Guid. The
    /// literal route keeps this action from matching {id}.
    /// </summary>
    [HttpGet]
    [Route("referral-settlement-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid?>>> GetReferralSettlementLookupAsync(LookupRequestDto input)
    {
        return _referralSettlementNoteAppService.GetReferralSettlementLookupAsync(input);
    }

    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _referralSettlementNoteAppService.DeleteAsync(id);
    }

    /// <summary>
    /// Create posts to the bare collection path, while update and delete address one note through
    /// {id}.
    /// </summary>
    [HttpPost]
    public virtual Task<ReferralSettlementNoteDto> CreateAsync(ReferralSettlementNoteCreateDto input)
    {
        return _referralSettlementNoteAppService.CreateAsync(input);
    }

    [HttpPut]
    [Route("{id}")]
    public virtual Task<ReferralSettlementNoteDto> UpdateAsync(Guid id, ReferralSettlementNoteUpdateDto input)
    {
        return _referralSettlementNoteAppService.UpdateAsync(id, input);
    }
}
