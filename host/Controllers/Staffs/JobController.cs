/*
 * Forwards job CRUD requests under api/app/jobs to IJobAppService; each action is a one-line
 * pass-through that returns the service's task, so the service decides validation and errors.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Staffs;

namespace Zaltavan.School.Controllers.Staffs;

[RemoteService]
[Area("app")]
[ControllerName("Job")]
[Route("api/app/jobs")]
public class JobController : AbpController, IJobAppService
{
    protected IJobAppService _jobAppService;

    public JobController(IJobAppService jobAppService)
    {
        _jobAppService = jobAppService;
    }

    [HttpGet]
    public virtual Task<PagedResultDto<JobDto>> GetListAsync(GetJobsInput input)
    {
        return _jobAppService.GetListAsync(input);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<JobDto> GetAsync(Guid id)
    {
        return _jobAppService.GetAsync(id);
    }

    [HttpPost]
    public virtual Task<JobDto> CreateAsync(JobCreateDto input)
    {
        return _jobAppService.CreateAsync(input);
    }

    /// <summary>
    /// PUT carries the id in the route and the new values in JobUpdateDto, and both go to the
    /// service in one call.
    /// </summary>
    [HttpPut]
    [Route("{id}")]
    public virtual Task<JobDto> UpdateAsync(Guid id, JobUpdateDto input)
    {
        return _jobAppService.UpdateAsync(id, input);
    }

    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _jobAppService.DeleteAsync(id);
    }
}
