/*
 * Maps the CRUD endpoints for follow-up ways under api/app/follow-up-ways onto
 * IFollowUpWayAppService one to one, with no state or logic beyond the injected service.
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
[ControllerName("FollowUpWay")]
[Route("api/app/follow-up-ways")]
public class FollowUpWayController : AbpController, IFollowUpWayAppService
{
    protected IFollowUpWayAppService _followUpWayAppService;

    public FollowUpWayController(IFollowUpWayAppService followUpWayAppService)
    {
        _followUpWayAppService = followUpWayAppService;
    }

    /// <summary>
    /// The bare collection route serves both this GET and the POST below, and the HTTP verb picks
    /// the action.
    /// </summary>
    [HttpGet]
    public virtual Task<PagedResultDto<FollowUpWayDto>> GetListAsync(GetFollowUpWaysInput input)
    {
        return _followUpWayAppService.GetListAsync(input);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<FollowUpWayDto> GetAsync(Guid id)
    {
        return _followUpWayAppService.GetAsync(id);
    }

    [HttpPost]
    public virtual Task<FollowUpWayDto> CreateAsync(FollowUpWayCreateDto input)
    {
        return _followUpWayAppService.CreateAsync(input);
    }

    /// <summary>
    /// The id in the URL, not any field of the DTO, selects the record to change.
    /// </summary>
    [HttpPut]
    [Route("{id}")]
    public virtual Task<FollowUpWayDto> UpdateAsync(Guid id, FollowUpWayUpdateDto input)
    {
        return _followUpWayAppService.UpdateAsync(id, input);
    }

    /// <summary>
    /// No body is returned, and any failure from the service comes back through the task.
    /// </summary>
    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _followUpWayAppService.DeleteAsync(id);
    }
}
