/*
 * Application service contract for job records: a paged list, a single fetch, and create, update
 * and delete.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zaltavan.School.Staffs;

public interface IJobAppService : IApplicationService
{
    Task<PagedResultDto<JobDto>> GetListAsync(GetJobsInput input);
    Task<JobDto> GetAsync(Guid id);
    Task DeleteAsync(Guid id);
    Task<JobDto> CreateAsync(JobCreateDto input);
    Task<JobDto> UpdateAsync(Guid id, JobUpdateDto input);
}
