/*
 * Application service for reward point history entries. It lists, reads, creates, edits and
 * deletes entries, and offers a paged user lookup for choosing an entry's owner. Reads go through
 * the history repository, then attach the owning IdentityUser from a separate user repository.
 * Creation reads reward point settings to work out activation and expiry dates. It hands the entry
 * to the reward points manager when the feature setting is on, and returns the mapped input either
 * way.
 */
using System;
using System.Collections.Generic;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Microsoft.AspNetCore.Authorization;
using System.Linq.Dynamic.Core;
using System.Linq;
using System.Threading.Tasks;
using Zaltavan.School.Shared;
using Volo.Abp.Identity;
using Zaltavan.School.RewardPoints;
using Volo.Abp;
using Volo.Abp.Application.Services;
using Volo.Abp.Settings;

namespace Zaltavan.School.RewardPoints;

/// <summary>
/// The class-level policy applies to every method. Delete, create and edit each also require their
/// own narrower policy. RemoteService with IsEnabled false keeps ABP from exposing this service as
/// an automatic API controller.
/// </summary>
[RemoteService(IsEnabled = false)]
[Authorize("School.RewardPointsHistories")]
public class RewardPointsHistoryAppService : ApplicationService, IRewardPointsHistoryAppService
{
    private readonly IRewardPointsHistoryRepository _rewardPointsHistoryRepository;
    private readonly IRepository<IdentityUser, Guid> _appUserRepository;
    private readonly IRewardPointsManager _rewardPointsManager;

    public RewardPointsHistoryAppService(IRewardPointsHistoryRepository rewardPointsHistoryRepository, IRepository<IdentityUser, Guid> appUserRepository, IRewardPointsManager rewardPointsManager)
    {
        _rewardPointsHistoryRepository = rewardPointsHistoryRepository;
        _appUserRepository = appUserRepository;
        _rewardPointsManager = rewardPointsManager;
    }

    public virtual async Task<PagedResultDto<RewardPointsHistoryWithNavigationPropertiesDto>> GetListAsync(GetRewardPointsHistoriesInput input)
    {
        // The count and the page receive the same filter arguments in the same order, so
        // TotalCount describes the whole filtered set. Only the page call also takes sorting,
        // MaxResultCount and SkipCount.
        var totalCount = await _rewardPointsHistoryRepository.GetCountAsync(input.FilterText, input.PointsMin, input.PointsMax, input.PointsBalanceMin, input.PointsBalanceMax, input.UsedAmountMin, input.UsedAmountMax, input.Message, input.EndDateMin, input.EndDateMax, input.ValidPointsMin, input.ValidPointsMax, input.RelatedOrderId, input.CreatedOnTimeMin, input.CreatedOnTimeMax, input.RewardPointType, input.AppUserId);
        var items = await _rewardPointsHistoryRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.PointsMin, input.PointsMax, input.PointsBalanceMin, input.PointsBalanceMax, input.UsedAmountMin, input.UsedAmountMax, input.Message, input.EndDateMin, input.EndDateMax, input.ValidPointsMin, input.ValidPointsMax, input.RelatedOrderId, input.CreatedOnTimeMin, input.CreatedOnTimeMax, input.RewardPointType, input.AppUserId, input.Sorting, input.MaxResultCount, input.SkipCount);
        
        // Owners are loaded one query per entry, so a page of 10 owned entries costs 10 extra user
        // queries. FirstOrDefaultAsync leaves AppUser null when no user has that id.
        foreach (var item in items) {
            if(item.RewardPointsHistory.AppUserId != null){
                item.AppUser = await _appUserRepository.FirstOrDefaultAsync(e => e.Id == item.RewardPointsHistory.AppUserId);
            }
        }

        return new PagedResultDto<RewardPointsHistoryWithNavigationPropertiesDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<RewardPointsHistoryWithNavigationProperties>, List<RewardPointsHistoryWithNavigationPropertiesDto>>(items)
        };
    }

    public virtual async Task<RewardPointsHistoryWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        var result = ObjectMapper.Map<RewardPointsHistoryWithNavigationProperties, RewardPointsHistoryWithNavigationPropertiesDto>(await _rewardPointsHistoryRepository.GetWithNavigationPropertiesAsync(id));

        // GetAsync throws when no user has the stored id, so an entry pointing at a missing user
        // fails the whole call.
        if (result.RewardPointsHistory.AppUserId != null)
        {
            var appUser = await _appUserRepository.GetAsync(result.RewardPointsHistory.AppUserId.Value);
            result.AppUser = ObjectMapper.Map<IdentityUser, IdentityUserDto>(appUser);
        }
        return result;
    }

    public virtual async Task<RewardPointsHistoryDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<RewardPointsHistory, RewardPointsHistoryDto>(await _rewardPointsHistoryRepository.GetAsync(id));
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input)
    {
        // A blank filter returns every user. Otherwise the filter matches a substring of UserName,
        // Name, Surname, or Surname joined directly to Name. For example, Surname "Lee" and Name
        // "Ann" give "LeeAnn", which the filter "eeAn" matches.
        var query = (await _appUserRepository.GetQueryableAsync())
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                x => x.UserName != null && x.UserName.Contains(input.Filter) ||
                     x.Name != null && x.Name.Contains(input.Filter) ||
                     x.Surname != null && x.Surname.Contains(input.Filter) ||
                     x.Surname!=null && x.Name != null && (x.Surname + x.Name).Contains(input.Filter));

        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<IdentityUser>();
        // The count runs on the filtered but unpaged query, so it reports all matches rather than
        // the page size.
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<IdentityUser>, List<LookupDto<Guid>>>(lookupData)
        };
    }

    [Authorize("School.RewardPointsHistories.Delete")]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _rewardPointsHistoryRepository.DeleteAsync(id);
    }

    [Authorize("School.RewardPointsHistories.Create")]
    public virtual async Task<RewardPointsHistoryDto> CreateAsync(RewardPointsHistoryCreateDto input)
    {
        // The owner is required. The later AppUserId.Value call relies on this check having
        // rejected null first.
        if (input.AppUserId == null)
        {
            throw new UserFriendlyException(L["RewardPointsMustBeAssignedToAnUser"]);
        }

        var isRewardPointsEnabled = await SettingProvider.GetAsync<bool>("School.RewardPoints.Enabled");
        var activationDelay= await SettingProvider.GetAsync<int>("School.RewardPoints.ActivationDelay");
        var activationDelayPeriodId = await SettingProvider.GetAsync<int>("School.RewardPoints.ActivationDelayPeriodId");

        DateTime? activatingDate = null;
        // A delay of zero or less leaves activatingDate null, meaning the points are active
        // immediately. Otherwise the delay count is turned into hours by the configured period
        // type.
        if (activationDelay > 0)
        {
            var activationDelayHours =
                ((RewardPointsActivatingDelayPeriod)activationDelayPeriodId).ToHours(activationDelay);
            activatingDate = Clock.Now.AddHours(activationDelayHours);
        }

        DateTime? pointsValidDate = null;
        // The pattern is false for null as well as for zero or negative values, so those leave no
        // expiry date. Validity is counted from the activation date when there is one. For
        // example, with a 48-hour delay and a validity of 30, expiry is 30 days after activation,
        // which is 32 days from now.
        if (input.PointsValidity is > 0)
        {
            pointsValidDate = (activatingDate ?? Clock.Now).AddDays(input.PointsValidity.Value);
        }

        var rewardPointsHistory = ObjectMapper.Map<RewardPointsHistoryCreateDto, RewardPointsHistory>(input);
        
        // CurrentTenant.Id is null on the host side, so host-created entries carry no tenant.
        rewardPointsHistory.TenantId = CurrentTenant.Id;

        if (isRewardPointsEnabled)
        {
            // The manager receives the entry's fields rather than the entity itself, with a zero
            // decimal in the fifth position. This call is skipped entirely when the setting is
            // off.
            await _rewardPointsManager.AddRewardPointsHistoryEntryAsync(rewardPointsHistory.TenantId,
                rewardPointsHistory.AppUserId.Value, rewardPointsHistory.Points, rewardPointsHistory.Message,
                decimal.Zero, rewardPointsHistory.RewardPointType, activatingDate,
                pointsValidDate);
        }

        return ObjectMapper.Map<RewardPointsHistory, RewardPointsHistoryDto>(rewardPointsHistory);
    }

    [Authorize("School.RewardPointsHistories.Edit")]
    public virtual async Task<RewardPointsHistoryDto> UpdateAsync(Guid id, RewardPointsHistoryUpdateDto input)
    {
        // GetAsync throws for an unknown id. The input is mapped onto the loaded entity in place,
        // so only mapped fields change before the update is saved.
        var rewardPointsHistory = await _rewardPointsHistoryRepository.GetAsync(id);
        ObjectMapper.Map(input, rewardPointsHistory);

        rewardPointsHistory = await _rewardPointsHistoryRepository.UpdateAsync(rewardPointsHistory);
        return ObjectMapper.Map<RewardPointsHistory, RewardPointsHistoryDto>(rewardPointsHistory);
    }
}
