/*
 * Application service for notes attached to referral settlements. It offers paged listing, single
 * reads, a settlement lookup, and create/update/delete, each behind a permission. Notes are read
 * and written only through the note repository; the settlement repository is used just for the
 * lookup. No events are published here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Authorization;

using Zaltavan.School.Shared;

using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Application.Services;

namespace Zaltavan.School.Referrals;

[Authorize(SchoolPermissions.ReferralSettlementNotes.Default)]
[RemoteService(IsEnabled = false)]
public class ReferralSettlementNoteAppService : ApplicationService, IReferralSettlementNoteAppService
{
    private readonly IReferralSettlementNoteRepository _referralSettlementNoteRepository;
    /// <summary>
    /// Used only by the settlement lookup.
    /// </summary>
    private readonly IRepository<ReferralSettlement, Guid> _referralSettlementRepository;

    public ReferralSettlementNoteAppService(
        IReferralSettlementNoteRepository referralSettlementNoteRepository,
        IRepository<ReferralSettlement, Guid> referralSettlementRepository)
    {
        _referralSettlementNoteRepository = referralSettlementNoteRepository;
        _referralSettlementRepository = referralSettlementRepository;
    }

    /// <summary>
    /// Count and page share the same filters, so TotalCount covers every match while Items holds
    /// one page.
    /// </summary>
    public virtual async Task<PagedResultDto<ReferralSettlementNoteWithNavigationPropertiesDto>> GetListAsync(GetReferralSettlementNotesInput input)
    {
        var totalCount = await _referralSettlementNoteRepository.GetCountAsync(input.FilterText, input.Note, input.ReferralSettlementId);
        var items = await _referralSettlementNoteRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Note, input.ReferralSettlementId, input.Sorting, input.MaxResultCount, input.SkipCount);
        return new PagedResultDto<ReferralSettlementNoteWithNavigationPropertiesDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<ReferralSettlementNoteWithNavigationProperties>, List<ReferralSettlementNoteWithNavigationPropertiesDto>>(items)
        };
    }

    public virtual async Task<ReferralSettlementNoteWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return ObjectMapper.Map<ReferralSettlementNoteWithNavigationProperties, ReferralSettlementNoteWithNavigationPropertiesDto>
            (await _referralSettlementNoteRepository.GetWithNavigationPropertiesAsync(id));
    }

    public virtual async Task<ReferralSettlementNoteDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<ReferralSettlementNote, ReferralSettlementNoteDto>(await _referralSettlementNoteRepository.GetAsync(id));
    }

    /// <summary>
    /// Paged settlement picker that matches the settlement number as a substring. A blank or
    /// whitespace filter skips filtering.
    /// </summary>
    public virtual async Task<PagedResultDto<LookupDto<Guid?>>> GetReferralSettlementLookupAsync(LookupRequestDto input)
    {
        var query = (await _referralSettlementRepository.GetQueryableAsync())
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                x => x.SettlementNumber != null && x.SettlementNumber.Contains(input.Filter));
        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<ReferralSettlement>();
        // Counted on the filtered query without paging, so it gives the total number of matches.
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid?>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<ReferralSettlement>, List<LookupDto<Guid?>>>(lookupData)
        };
    }

    [Authorize(SchoolPermissions.ReferralSettlementNotes.Delete)]
    public virtual async Task DeleteAsync(Guid id)
    {
        // No save flag is passed here, unlike create, so when the delete is stored depends on the
        // repository's default.
        await _referralSettlementNoteRepository.DeleteAsync(id);
    }

    [Authorize(SchoolPermissions.ReferralSettlementNotes.Create)]
    public virtual async Task<ReferralSettlementNoteDto> CreateAsync(ReferralSettlementNoteCreateDto input)
    {

        var referralSettlementNote = ObjectMapper.Map<ReferralSettlementNoteCreateDto, ReferralSettlementNote>(input);
        // The tenant comes from the current context and replaces any mapped value.
        referralSettlementNote.TenantId = CurrentTenant.Id;
        // Saved immediately so the returned DTO reflects the stored note.
        referralSettlementNote = await _referralSettlementNoteRepository.InsertAsync(referralSettlementNote, true);
        return ObjectMapper.Map<ReferralSettlementNote, ReferralSettlementNoteDto>(referralSettlementNote);
    }

    [Authorize(SchoolPermissions.ReferralSettlementNotes.Edit)]
    public virtual async Task<ReferralSettlementNoteDto> UpdateAsync(Guid id, ReferralSettlementNoteUpdateDto input)
    {
        // The loaded note is changed in place by mapping the input onto it, then passed to the
        // repository.
        var referralSettlementNote = await _referralSettlementNoteRepository.GetAsync(id);
        ObjectMapper.Map(input, referralSettlementNote);
        referralSettlementNote = await _referralSettlementNoteRepository.UpdateAsync(referralSettlementNote);
        return ObjectMapper.Map<ReferralSettlementNote, ReferralSettlementNoteDto>(referralSettlementNote);
    }
}
