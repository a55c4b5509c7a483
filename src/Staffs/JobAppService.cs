/*
 * Exposes create, read, update, delete and filtered paging for Job records. The class needs a base
 * permission, and delete, create and edit each need their own. Each method calls the job
 * repository and maps between the Job entity and its DTOs through the ABP object mapper.
 * RemoteService(IsEnabled = false) keeps ABP from publishing the service as an automatic HTTP API.
 */
using Microsoft.AspNetCore.Authorization;
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Zaltavan.School.Permissions;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;

using Volo.Abp.Identity;
using Volo.Abp.ObjectMapping;
using System.IO;

namespace Zaltavan.School.Staffs;

[RemoteService(IsEnabled = false)]
[Authorize(SchoolPermissions.Jobs.Default)]
public class JobAppService : ApplicationService, IJobAppService
{
    private readonly IJobRepository _jobRepository;

    public JobAppService(IJobRepository jobRepository)
    {
        _jobRepository = jobRepository;
    }

    public virtual async Task<PagedResultDto<JobDto>> GetListAsync(GetJobsInput input)
    {
        // The count and the page use the same filter arguments, so TotalCount reports every match
        // while Items holds only the slice chosen by Sorting, SkipCount and MaxResultCount.
        var totalCount = await _jobRepository.GetCountAsync(input.FilterText, input.Name, input.DisplayName, input.Description, input.DisplayOrderMin, input.DisplayOrderMax);
        var items = await _jobRepository.GetListAsync(input.FilterText, input.Name, input.DisplayName, input.Description, input.DisplayOrderMin, input.DisplayOrderMax, input.Sorting, input.MaxResultCount, input.SkipCount);

        return new PagedResultDto<JobDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<Job>, List<JobDto>>(items)
        };
    }

    public virtual async Task<JobDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<Job, JobDto>(await _jobRepository.GetAsync(id));
    }

    [Authorize(SchoolPermissions.Jobs.Delete)]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _jobRepository.DeleteAsync(id);
    }

    [Authorize(SchoolPermissions.Jobs.Create)]
    public virtual async Task<JobDto> CreateAsync(JobCreateDto input)
    {
        var job = ObjectMapper.Map<JobCreateDto, Job>(input);
        // The tenant comes from the current request context, not from the DTO.
        job.TenantId = CurrentTenant.Id;
        job = await _jobRepository.InsertAsync(job, autoSave: true);
        return ObjectMapper.Map<Job, JobDto>(job);
    }

    [Authorize(SchoolPermissions.Jobs.Edit)]
    public virtual async Task<JobDto> UpdateAsync(Guid id, JobUpdateDto input)
    {
        var job = await _jobRepository.GetAsync(id);
        // Copies the update DTO onto the loaded entity in place, so members the mapping leaves out
        // keep their stored values.
        ObjectMapper.Map(input, job);
        job = await _jobRepository.UpdateAsync(job);

        return ObjectMapper.Map<Job, JobDto>(job);
    }
}
