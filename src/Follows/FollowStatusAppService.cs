/*
 * Offers paged listing, single reads, and create, update and delete for follow statuses, each
 * passed straight to the follow status repository. Listing counts and pages with the same filters,
 * and creating sets the current tenant before an immediate save. The class needs the
 * FollowStatuses default permission, and delete, create and edit each need their own.
 */
using System;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using System.Collections.Generic;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Zaltavan.School.Permissions;

namespace Zaltavan.School.Follows;

[RemoteService(IsEnabled = false)]
[Authorize(SchoolPermissions.FollowStatuses.Default)]
public class FollowStatusAppService : ApplicationService, IFollowStatusAppService
{
    private readonly IFollowStatusRepository _followStatusRepository;

    public FollowStatusAppService(
        IFollowStatusRepository followStatusRepository)
    {
        _followStatusRepository = followStatusRepository;
    }

    public virtual async Task<PagedResultDto<FollowStatusDto>> GetListAsync(GetFollowStatusesInput input)
    {
        // Name, IsPreSelected and the DisplayOrder range go to both calls, so TotalCount and the
        // page come from one filtered set. Sorting, SkipCount and MaxResultCount affect only the
        // page.
        var totalCount = await _followStatusRepository.GetCountAsync(
            input.FilterText,
            input.Name,
            input.IsPreSelected,
            input.DisplayOrderMin,
            input.DisplayOrderMax);
        var items = await _followStatusRepository.GetListAsync(input.FilterText, input.Name, input.IsPreSelected, input.DisplayOrderMin, input.DisplayOrderMax, input.Sorting, input.MaxResultCount, input.SkipCount);

        return new PagedResultDto<FollowStatusDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<FollowStatus>, List<FollowStatusDto>>(items)
        };
    }

    public virtual async Task<FollowStatusDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<FollowStatus, FollowStatusDto>(await _followStatusRepository.GetAsync(id));
    }

    [Authorize(SchoolPermissions.FollowStatuses.Delete)]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _followStatusRepository.DeleteAsync(id);
    }

    [Authorize(SchoolPermissions.FollowStatuses.Create)]
    public virtual async Task<FollowStatusDto> CreateAsync(FollowStatusCreateDto input)
    {

        var followStatus = ObjectMapper.Map<FollowStatusCreateDto, FollowStatus>(input);
        // The tenant comes from the current context, not from the caller. autoSave flushes the
        // insert at once, so the returned DTO holds the stored values.
        followStatus.TenantId = CurrentTenant.Id;

        followStatus = await _followStatusRepository.InsertAsync(followStatus, autoSave: true);
        return ObjectMapper.Map<FollowStatus, FollowStatusDto>(followStatus);
    }

    [Authorize(SchoolPermissions.FollowStatuses.Edit)]
    public virtual async Task<FollowStatusDto> UpdateAsync(Guid id, FollowStatusUpdateDto input)
    {

        // Loading first means an unknown id fails before any change. The DTO is then copied onto
        // the loaded status, which is saved.
        var followStatus = await _followStatusRepository.GetAsync(id);
        ObjectMapper.Map(input, followStatus);
        followStatus = await _followStatusRepository.UpdateAsync(followStatus);
        return ObjectMapper.Map<FollowStatus, FollowStatusDto>(followStatus);
    }
}
