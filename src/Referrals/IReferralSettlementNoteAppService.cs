/*
 * Application contract for settlement notes: joined list and by-id reads, a lookup of settlements,
 * and create, update and delete.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Referrals;

public interface IReferralSettlementNoteAppService : IApplicationService
{
    Task<PagedResultDto<ReferralSettlementNoteWithNavigationPropertiesDto>> GetListAsync(GetReferralSettlementNotesInput input);
    Task<ReferralSettlementNoteWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<ReferralSettlementNoteDto> GetAsync(Guid id);
    /// <summary>
    /// Like the settlement service's referral lookup, entries are keyed by Guid? rather than Guid.
    /// </summary>
    Task<PagedResultDto<LookupDto<Guid?>>> GetReferralSettlementLookupAsync(LookupRequestDto input);
    Task DeleteAsync(Guid id);
    Task<ReferralSettlementNoteDto> CreateAsync(ReferralSettlementNoteCreateDto input);
    Task<ReferralSettlementNoteDto> UpdateAsync(Guid id, ReferralSettlementNoteUpdateDto input);
}
