/*
 * Application contract for referral settlements: joined list and by-id reads, a file export of the
 * list query, a referral lookup, and create, update and delete.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Referrals;

public interface IReferralSettlementAppService : IApplicationService
{
    Task<PagedResultDto<ReferralSettlementWithNavigationPropertiesDto>> GetListAsync(GetReferralSettlementsInput input);
    /// <summary>
    /// Takes the same query as GetListAsync but returns a FileDto instead of a page.
    /// </summary>
    Task<FileDto> GetListToExcelAsync(GetReferralSettlementsInput input);
    Task<ReferralSettlementWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<ReferralSettlementDto> GetAsync(Guid id);
    /// <summary>
    /// Lookup entries are keyed by Guid? here, where the follow and referral services use Guid.
    /// </summary>
    Task<PagedResultDto<LookupDto<Guid?>>> GetReferralLookupAsync(LookupRequestDto input);
    Task DeleteAsync(Guid id);
    Task<ReferralSettlementDto> CreateAsync(ReferralSettlementCreateDto input);
    Task<ReferralSettlementDto> UpdateAsync(Guid id, ReferralSettlementUpdateDto input);
}
