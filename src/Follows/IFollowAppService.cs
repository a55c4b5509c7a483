/*
 * Application contract for follows: the paged list and the by-id read return each follow with its
 * way, status, student and creator, while the plain read, create and update return FollowDto. Four
 * lookups serve the linked way, status, student and user, each taking a LookupRequestDto and
 * returning a page of Guid-keyed entries.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Follows;

public interface IFollowAppService : IApplicationService
{
    Task<PagedResultDto<FollowWithNavigationPropertiesDto>> GetListAsync(GetFollowsInput input);
    Task<FollowWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<FollowDto> GetAsync(Guid id);
    Task<PagedResultDto<LookupDto<Guid>>> GetFollowUpWayLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetFollowStatusLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetStudentLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input);
    Task DeleteAsync(Guid id);
    Task<FollowDto> CreateAsync(FollowCreateDto input);
    Task<FollowDto> UpdateAsync(Guid id, FollowUpdateDto input);
}
