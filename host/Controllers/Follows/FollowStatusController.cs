/*
 * Exposes paged listing, single reads, creation, update and deletion of follow statuses under
 * api/app/follow-statuses, with every action passing straight through to IFollowStatusAppService.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Follows;

namespace Zaltavan.School.Controllers.Follows;

[RemoteService]
[Area("app")]
[ControllerName("FollowStatus")]
[Route("api/app/follow-statuses")]
public class FollowStatusController : AbpController, IFollowStatusAppService
{
    protected IFollowStatusAppService _followStatusAppService;

    public FollowStatusController(IFollowStatusAppService followStatusAppService)
    {
        _followStatusAppService = followStatusAppService;
    }

    /// <summary>
    /// GetFollowStatusesInput is filled from the query string, since this is a GET action.
    /// </summary>
    [HttpGet]
    public virtual Task<PagedResultDto<FollowStatusDto>> GetListAsync(GetFollowStatusesInput input)
    {
        return _followStatusAppService.GetListAsync(input);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<FollowStatusDto> GetAsync(Guid id)
    {
        return _followStatusAppService.GetAsync(id);
    }

    [HttpPost]
    public virtual Task<FollowStatusDto> CreateAsync(FollowStatusCreateDto input)
    {
        return _followStatusAppService.CreateAsync(input);
    }

    /// <summary>
    /// The record is picked by the id in the URL, which is forwarded separately from the update
    /// DTO.
    /// </summary>
    [HttpPut]
    [Route("{id}")]
    public virtual Task<FollowStatusDto> UpdateAsync(Guid id, FollowStatusUpdateDto input)
    {
        return _followStatusAppService.UpdateAsync(id, input);
    }

    /// <summary>
    /// A plain Task is returned, so no record comes back, and any exception from the service
    /// surfaces through the awaited task.
    /// </summary>
    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _followStatusAppService.DeleteAsync(id);
    }
}
