/*
 * Application contract for referrals: reads that join related entities, a settlement summary,
 * lookups for students, users and categories, and create, update and delete.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Referrals;

public interface IReferralAppService : IApplicationService
{
    Task<PagedResultDto<ReferralWithNavigationPropertiesDto>> GetListAsync(GetReferralsInput input);
    /// <summary>
    /// Takes the same query type as GetListAsync, so a summary can cover the same filtered rows the
    /// list pages through.
    /// </summary>
    Task<ReferralSettlementSummaryDto> GetSettlementSummaryAsync(GetReferralsInput input);
    Task<ReferralWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<ReferralDto> GetAsync(Guid id);
    Task<PagedResultDto<LookupDto<Guid>>> GetStudentLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input);
    /// <summary>
    /// This is the only lookup here with its own request type; the student and user lookups share
    /// LookupRequestDto.
    /// </summary>
    Task<PagedResultDto<LookupDto<Guid>>> GetReferralCategoryLookupAsync(ReferralCategoryLookupRequestDto input);
    Task DeleteAsync(Guid id);
    Task<ReferralDto> CreateAsync(ReferralCreateDto input);
    Task<ReferralDto> UpdateAsync(Guid id, ReferralUpdateDto input);
}
