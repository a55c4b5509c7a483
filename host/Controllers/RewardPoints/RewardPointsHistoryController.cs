/*
 * Routes reward points history requests under api/app/reward-points-histories to
 * IRewardPointsHistoryAppService. The actions cover paged listing with navigation data, reads of
 * one entry, an app-user lookup, and create, update and delete. Every action is a single
 * forwarding call whose task is returned unchanged, so status, validation and errors all come from
 * the service.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.RewardPoints;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Controllers.RewardPoints;

[RemoteService]
[Area("app")]
[ControllerName("RewardPointsHistory")]
[Route("api/app/reward-points-histories")]
public class RewardPointsHistoryController : AbpController, IRewardPointsHistoryAppService
{
    protected IRewardPointsHistoryAppService _rewardPointsHistoryAppService;

    public RewardPointsHistoryController(IRewardPointsHistoryAppService rewardPointsHistoryAppService)
    {
        _rewardPointsHistoryAppService = rewardPointsHistoryAppService;
    }

    /// <summary>
    /// The query string fills GetRewardPointsHistoriesInput, and the page holds entries with their
    /// related user data.
    /// </summary>
    [HttpGet]
    public virtual Task<PagedResultDto<RewardPointsHistoryWithNavigationPropertiesDto>> GetListAsync(GetRewardPointsHistoriesInput input)
    {
        return _rewardPointsHistoryAppService.GetListAsync(input);
    }

    [HttpGet]
    [Route("with-navigation-properties/{id}")]
    public virtual Task<RewardPointsHistoryWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return _rewardPointsHistoryAppService.GetWithNavigationPropertiesAsync(id);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<RewardPointsHistoryDto> GetAsync(Guid id)
    {
        return _rewardPointsHistoryAppService.GetAsync(id);
    }

    /// <summary>
    /// The literal app-user-lookup segment outranks {id}, so this path never reaches GetAsync.
    /// </summary>
    [HttpGet]
    [Route("app-user-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input)
    {
        return _rewardPointsHistoryAppService.GetAppUserLookupAsync(input);
    }

    [HttpPost]
    public virtual Task<RewardPointsHistoryDto> CreateAsync(RewardPointsHistoryCreateDto input)
    {
        return _rewardPointsHistoryAppService.CreateAsync(input);
    }

    /// <summary>
    /// The URL id selects the entry, and the DTO carries the new values.
    /// </summary>
    [HttpPut]
    [Route("{id}")]
    public virtual Task<RewardPointsHistoryDto> UpdateAsync(Guid id, RewardPointsHistoryUpdateDto input)
    {
        return _rewardPointsHistoryAppService.UpdateAsync(id, input);
    }

    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _rewardPointsHistoryAppService.DeleteAsync(id);
    }
}
