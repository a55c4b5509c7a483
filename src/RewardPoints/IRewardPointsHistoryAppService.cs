/*
 * Application contract for reward-point history: paged filtered listing, single fetches with or
 * without the user, a user lookup, and create, update and delete.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.RewardPoints;

public interface IRewardPointsHistoryAppService : IApplicationService
{
    Task<PagedResultDto<RewardPointsHistoryWithNavigationPropertiesDto>> GetListAsync(GetRewardPointsHistoriesInput input);
    Task<RewardPointsHistoryWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<RewardPointsHistoryDto> GetAsync(Guid id);
    Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input);
    Task DeleteAsync(Guid id);
    /// <summary>
    /// The create input has no balance or dates of its own, while UpdateAsync can set CreatedOnTime
    /// and EndDate directly.
    /// </summary>
    Task<RewardPointsHistoryDto> CreateAsync(RewardPointsHistoryCreateDto input);
    Task<RewardPointsHistoryDto> UpdateAsync(Guid id, RewardPointsHistoryUpdateDto input);
}
