/*
 * Offers paged listing, single reads, and create, update and delete for follow-up ways, each
 * passed straight to the follow-up way repository. Listing counts and pages with the same filters,
 * and creating sets the current tenant before an immediate save. The class needs the FollowUpWays
 * default permission, and delete, create and edit each need their own.
 */
using System;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using System.Collections.Generic;
using Volo.Abp.Domain.Repositories;
using Zaltavan.School.Shared;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Zaltavan.School.Permissions;
using Volo.Abp.Application.Services;

namespace Zaltavan.School.Follows;

[RemoteService(IsEnabled = false)]
[Authorize(SchoolPermissions.FollowUpWays.Default)]
public class FollowUpWayAppService : ApplicationService, IFollowUpWayAppService
{
    private readonly IFollowUpWayRepository _followUpWayRepository;

    public FollowUpWayAppService(IFollowUpWayRepository followUpWayRepository)
    {
        _followUpWayRepository = followUpWayRepository;
    }

    public virtual async Task<PagedResultDto<FollowUpWayDto>> GetListAsync(GetFollowUpWaysInput input)
    {

        // Name, Description and the DisplayOrder range go to both calls, so TotalCount and the
        // page describe one filtered set. Sorting, SkipCount and MaxResultCount affect only the
        // page.
        var totalCount = await _followUpWayRepository.GetCountAsync(
            input.FilterText,
            input.Name,
            input.Description,
            input.DisplayOrderMin,
            input.DisplayOrderMax);
        var items = await _followUpWayRepository.GetListAsync(input.FilterText, input.Name, input.Description, input.DisplayOrderMin, input.DisplayOrderMax, input.Sorting, input.MaxResultCount, input.SkipCount);

        return new PagedResultDto<FollowUpWayDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<FollowUpWay>, List<FollowUpWayDto>>(items)
        };
    }

    public virtual async Task<FollowUpWayDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<FollowUpWay, FollowUpWayDto>(await _followUpWayRepository.GetAsync(id));
    }

    [Authorize(SchoolPermissions.FollowUpWays.Delete)]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _followUpWayRepository.DeleteAsync(id);
    }

    [Authorize(SchoolPermissions.FollowUpWays.Create)]
    public virtual async Task<FollowUpWayDto> CreateAsync(FollowUpWayCreateDto input)
    {

        var followUpWay = ObjectMapper.Map<FollowUpWayCreateDto, FollowUpWay>(input);
        // The tenant comes from the current context, not from the caller. autoSave flushes the
        // insert at once, so the returned DTO holds the stored values.
        followUpWay.TenantId = CurrentTenant.Id;

        followUpWay = await _followUpWayRepository.InsertAsync(followUpWay, autoSave: true);
        return ObjectMapper.Map<FollowUpWay, FollowUpWayDto>(followUpWay);
    }

    [Authorize(SchoolPermissions.FollowUpWays.Edit)]
    public virtual async Task<FollowUpWayDto> UpdateAsync(Guid id, FollowUpWayUpdateDto input)
    {

        // Loading first means an unknown id fails before any change. The DTO is then copied onto
        // the loaded way, which is saved.
        var followUpWay = await _followUpWayRepository.GetAsync(id);
        ObjectMapper.Map(input, followUpWay);
        followUpWay = await _followUpWayRepository.UpdateAsync(followUpWay);
        return ObjectMapper.Map<FollowUpWay, FollowUpWayDto>(followUpWay);
    }
}
