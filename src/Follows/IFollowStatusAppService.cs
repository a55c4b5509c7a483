/*
 * CRUD contract for follow statuses: a paged, filtered list, a read by id, and delete, plus create
 * and update, which each return a FollowStatusDto.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zaltavan.School.Follows;

public interface IFollowStatusAppService : IApplicationService
{
    Task<PagedResultDto<FollowStatusDto>> GetListAsync(GetFollowStatusesInput input);
    Task<FollowStatusDto> GetAsync(Guid id);
    Task DeleteAsync(Guid id);
    Task<FollowStatusDto> CreateAsync(FollowStatusCreateDto input);
    Task<FollowStatusDto> UpdateAsync(Guid id, FollowStatusUpdateDto input);
}
