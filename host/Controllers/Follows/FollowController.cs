/*
 * Serves follow records over HTTP by routing each request under api/app/follows to the matching
 * action. Each action hands its arguments to the injected IFollowAppService and returns that
 * service's task unchanged for MVC to serialize. The controller holds no state besides that
 * reference and adds no checks or mapping. Four lookup actions return paged id/name pairs of
 * related records, and the rest list, read, create, update and delete follows.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Follows;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Controllers.Follows;

/// <summary>
/// Because the class implements IFollowAppService, the compiler requires a forwarding action for
/// every member of that interface, so a method added to the service will not build until it is also
/// added here.
/// </summary>
[RemoteService]
[Area("app")]
[ControllerName("Follow")]
[Route("api/app/follows")]
public class FollowController : AbpController, IFollowAppService
{
    protected IFollowAppService _followAppService;

    public FollowController(IFollowAppService followAppService)
    {
        _followAppService = followAppService;
    }

    /// <summary>
    /// GetFollowsInput is bound from the query string of this GET request, and the paged result
    /// carries the related records' navigation data, not the bare FollowDto.
    /// </summary>
    [HttpGet]
    public virtual Task<PagedResultDto<FollowWithNavigationPropertiesDto>> GetListAsync(GetFollowsInput input)
    {
        return _followAppService.GetListAsync(input);
    }

    [HttpGet]
    [Route("with-navigation-properties/{id}")]
    public virtual Task<FollowWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return _followAppService.GetWithNavigationPropertiesAsync(id);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<FollowDto> GetAsync(Guid id)
    {
        return _followAppService.GetAsync(id);
    }

    /// <summary>
    /// ASP.NET Core routing ranks literal segments above parameters, so GET
    /// api/app/follows/follow-up-way-lookup reaches this action rather than GetAsync with
    /// "follow-up-way-lookup" as its id.
    /// </summary>
    [HttpGet]
    [Route("follow-up-way-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetFollowUpWayLookupAsync(LookupRequestDto input)
    {
        return _followAppService.GetFollowUpWayLookupAsync(input);
    }

    [HttpGet]
    [Route("follow-status-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetFollowStatusLookupAsync(LookupRequestDto input)
    {
        return _followAppService.GetFollowStatusLookupAsync(input);
    }

    [HttpGet]
    [Route("student-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetStudentLookupAsync(LookupRequestDto input)
    {
        return _followAppService.GetStudentLookupAsync(input);
    }

    [HttpGet]
    [Route("app-user-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input)
    {
        return _followAppService.GetAppUserLookupAsync(input);
    }

    [HttpPost]
    public virtual Task<FollowDto> CreateAsync(FollowCreateDto input)
    {
        return _followAppService.CreateAsync(input);
    }

    [HttpPut]
    [Route("{id}")]
    public virtual Task<FollowDto> UpdateAsync(Guid id, FollowUpdateDto input)
    {
        return _followAppService.UpdateAsync(id, input);
    }

    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _followAppService.DeleteAsync(id);
    }
}
