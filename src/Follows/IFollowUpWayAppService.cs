/*
 * CRUD contract for follow-up ways: a paged list filtered by GetFollowUpWaysInput, a read by id,
 * delete, create and update.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zaltavan.School.Follows;

public interface IFollowUpWayAppService : IApplicationService
{
    Task<PagedResultDto<FollowUpWayDto>> GetListAsync(GetFollowUpWaysInput input);
    Task<FollowUpWayDto> GetAsync(Guid id);
    Task DeleteAsync(Guid id);
    Task<FollowUpWayDto> CreateAsync(FollowUpWayCreateDto input);
    Task<FollowUpWayDto> UpdateAsync(Guid id, FollowUpWayUpdateDto input);
}
