/*
 * Serves follow-up records: it pages and filters them through the follow repository, fills each
 * result's creator from the identity user store, offers paged name lookups for the four related
 * entities, and updates or deletes by id. Creating a follow sets the current tenant, the current
 * time and the student's linked user, then saves at once. It also defers a FollowCreatedEto event
 * and an optional reward-points entry until the unit of work completes. Every method needs the
 * Follows default permission, and delete, create and edit each need their own as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;
using Zaltavan.School.Students;
using Volo.Abp.Identity;
using Zaltavan.School.Shared;
using Microsoft.AspNetCore.Authorization;
using Zaltavan.School.Permissions;
using Zaltavan.School.RewardPoints;

namespace Zaltavan.School.Follows;

/// <summary>
/// With IsEnabled false, ABP does not expose this service as an automatic API controller.
/// </summary>
[RemoteService(IsEnabled = false)]
[Authorize(SchoolPermissions.Follows.Default)]
public class FollowAppService : SchoolAppService, IFollowAppService
{
    private readonly IFollowRepository _followRepository;
    private readonly IRepository<FollowUpWay, Guid> _followUpWayRepository;
    private readonly IRepository<FollowStatus, Guid> _followStatusRepository;
    private readonly IRepository<Student, Guid> _studentRepository;
    /// <summary>
    /// Identity users are read both to fill each listed follow's creator and to answer the user
    /// lookup.
    /// </summary>
    private readonly IRepository<IdentityUser, Guid> _appUserRepository;
    /// <summary>
    /// Used only inside the create completion handler to write a reward-points history entry.
    /// </summary>
    private readonly IRewardPointsManager _rewardPointsManager;
    private readonly IDistributedEventBus _distributedEventBus;
    public FollowAppService(
        IFollowRepository followRepository,
         IRepository<FollowUpWay, Guid> followUpWayRepository,
         IRepository<FollowStatus, Guid> followStatusRepository,
         IRepository<Student, Guid> studentRepository,
         IRepository<IdentityUser, Guid> appUserRepository,
         IDistributedEventBus distributedEventBus,
         IRewardPointsManager rewardPointsManager)
    {
        _followRepository = followRepository;
        _followUpWayRepository = followUpWayRepository;
        _followStatusRepository = followStatusRepository;
        _studentRepository = studentRepository;
        _appUserRepository = appUserRepository;
        _rewardPointsManager = rewardPointsManager;
        _distributedEventBus = distributedEventBus;
    }

    public virtual async Task<PagedResultDto<FollowWithNavigationPropertiesDto>> GetListAsync(GetFollowsInput input)
    {
        // Count and page take the same thirteen filters. TotalCount therefore describes the whole
        // filtered set, while items hold one page sorted by Sorting and cut by SkipCount and
        // MaxResultCount.
        var totalCount = await _followRepository.GetCountAsync(
            input.FilterText,
            input.Record,
            input.FollowUpTimeMin,
            input.FollowUpTimeMax,
            input.NextFollowUpTimeMin,
            input.NextFollowUpTimeMax,
            input.Source,
            input.SourceType,
            input.RecordType,
            input.FollowUpWayId,
            input.FollowStatusId,
            input.StudentId,
            input.AppUserId);
        var items = await _followRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Record, input.FollowUpTimeMin, input.FollowUpTimeMax, input.NextFollowUpTimeMin, input.NextFollowUpTimeMax, input.Source, input.SourceType, input.RecordType, input.FollowUpWayId, input.FollowStatusId, input.StudentId, input.AppUserId, input.Sorting, input.MaxResultCount, input.SkipCount);

        var result = ObjectMapper.Map<List<FollowWithNavigationProperties>, List<FollowWithNavigationPropertiesDto>>(items);

        // 赋值 Creator
        foreach (var dto in result)
        {
            // A follow with no CreatorId keeps a null Creator. Each creator costs its own
            // repository call, even when the same user repeats, so a page of 20 follows can add 20
            // queries.
            if (dto.Follow.CreatorId.HasValue)
            {
                dto.Creator = ObjectMapper.Map<IdentityUser, IdentityUserDto>(await _appUserRepository.GetAsync(dto.Follow.CreatorId.Value));
            }
        }

        return new PagedResultDto<FollowWithNavigationPropertiesDto>
        {
            TotalCount = totalCount,
            Items = result
        };
    }

    public virtual async Task<FollowWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return ObjectMapper.Map<FollowWithNavigationProperties, FollowWithNavigationPropertiesDto>(await _followRepository.GetWithNavigationPropertiesAsync(id));
    }

    public virtual async Task<FollowDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<Follow, FollowDto>(await _followRepository.GetAsync(id));
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetFollowUpWayLookupAsync(LookupRequestDto input)
    {
        // The name filter applies only when Filter holds non-whitespace text, and it is then a
        // substring match that skips rows with a null Name.
        var query = (await _followUpWayRepository.GetQueryableAsync())
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                x => x.Name != null && x.Name.Contains(input.Filter));
        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<FollowUpWay>();
        // The count runs on the filtered query before paging, so TotalCount is the full match
        // count. For example, 45 matches with SkipCount 40 and MaxResultCount 10 give 5 items and
        // TotalCount 45.
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<FollowUpWay>, List<LookupDto<Guid>>>(lookupData)

        };
    }
    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetFollowStatusLookupAsync(LookupRequestDto input)
    {
        // Same filter, page and count pattern as the follow-up way lookup.
        var query = (await _followStatusRepository.GetQueryableAsync())
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                x => x.Name != null && x.Name.Contains(input.Filter));
        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<FollowStatus>();
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<FollowStatus>, List<LookupDto<Guid>>>(lookupData)

        };
    }
    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetStudentLookupAsync(LookupRequestDto input)
    {
        // Same pattern, but the match is on the student's FullName.
        var query = (await _studentRepository.GetQueryableAsync())
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                x => x.FullName != null && x.FullName.Contains(input.Filter));
        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Student>();
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<Student>, List<LookupDto<Guid>>>(lookupData)

        };
    }
    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input)
    {
        // Same pattern, matching identity users by Name.
        var query = (await _appUserRepository.GetQueryableAsync())
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                x => x.Name != null && x.Name.Contains(input.Filter));
        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<IdentityUser>();
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<IdentityUser>, List<LookupDto<Guid>>>(lookupData)

        };
    }

    [Authorize(SchoolPermissions.Follows.Delete)]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _followRepository.DeleteAsync(id);
    }

    [Authorize(SchoolPermissions.Follows.Create)]
    public virtual async Task<FollowDto> CreateAsync(FollowCreateDto input)
    {
        // The DTO is mapped first, and the tenant, student and time set below override whatever
        // the mapping produced.
        var follow = ObjectMapper.Map<FollowCreateDto, Follow>(input);
        follow.TenantId = CurrentTenant.Id;
        follow.StudentId = input.StudentId;

        // When a student is given, the follow takes that student's AppUserId, and this user is the
        // one who later gets the reward points. An unknown student id makes GetAsync fail before
        // anything is inserted.
        if (input.StudentId.HasValue)
        {
            var student = await _studentRepository.GetAsync((Guid)input.StudentId);
            follow.AppUserId = student.AppUserId;

        }

        // The follow-up time always comes from the server clock.
        follow.FollowUpTime = Clock.Now;

        // autoSave flushes the insert at once, so the returned entity and the handler below work
        // with saved state.
        follow = await _followRepository.InsertAsync(follow, autoSave: true);

        // The handler runs only after the surrounding unit of work completes, so a failed
        // transaction produces no event and no points entry. It captures both follow and input.
        CurrentUnitOfWork.OnCompleted(async () =>
        {
            // This stays empty when the follow has no status, and the name feeds both the event
            // and the reward-points text.
            var followStatusName = string.Empty;
            if (follow.FollowStatusId != null)
            {
                var followStatus = await _followStatusRepository.GetAsync(follow.FollowStatusId.Value);
                followStatusName = followStatus.Name;
            }

            await _distributedEventBus.PublishAsync(new FollowCreatedEto
            {
                TenantId = follow.TenantId,
                TenantName = CurrentTenant.Name,
                StudentId = follow.StudentId,
                AppUserId = follow.AppUserId,
                Record = follow.Record,
                FollowStatusName = followStatusName,
                IsSendSmsToParents = input.IsSendSmsToParents,
                CreatorId = follow.CreatorId
            });

            // The description depends on the sign of Points. Points 5 gives the Add text with 5,
            // Points -3 gives the Reduce text with 3 because Math.Abs drops the sign, and Points 0
            // gives an empty string.
            var points = input.Points;
            var source = string.Empty;
            if (points > 0)
            {
                source = L["AddRewardPointsByFollowCreated", followStatusName, follow.Record, Math.Abs(points)];
            }
            else
            {
                source = points < 0 ? L["ReduceRewardPointsByFollowCreated", followStatusName, follow.Record, Math.Abs(points)] : string.Empty;
            }

            // An entry is written only when the caller asked for points and the follow has a
            // linked user. The signed value is passed, so with Points 0 an entry of 0 points with
            // empty text is still written.
            if (input.IsAddOrReduceRewardPoints)
            {
                if (follow.AppUserId != null)
                {
                    await _rewardPointsManager.AddRewardPointsHistoryEntryAsync(
                        follow.TenantId,
                        (Guid)follow.AppUserId,
                        points,
                        source,
                        0,
                        RewardPointType.RuleTurnOn);
                }
            }
        });
        // The result is returned without waiting for the event or the reward points, which run
        // later at unit-of-work completion.
        return ObjectMapper.Map<Follow, FollowDto>(follow);
    }

    [Authorize(SchoolPermissions.Follows.Edit)]
    public virtual async Task<FollowDto> UpdateAsync(Guid id, FollowUpdateDto input)
    {
        // Loads the stored follow, copies the DTO onto it and saves it. Unlike CreateAsync, there
        // is no student lookup, time stamp, event or reward points.
        var follow = await _followRepository.GetAsync(id);
        ObjectMapper.Map(input, follow);
        follow = await _followRepository.UpdateAsync(follow);
        return ObjectMapper.Map<Follow, FollowDto>(follow);
    }
}
