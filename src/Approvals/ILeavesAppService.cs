/*
 * Application contract for leaves: listing and loads, a student's active leave, a user lookup,
 * single and bulk creation, update, extension, report-back and delete.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Approvals
{
    public interface ILeavesAppService : IApplicationService
    {
        Task<PagedResultDto<LeaveWithNavigationPropertiesDto>> GetListAsync(GetLeavesInput input);

        Task<LeaveWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);

        Task<LeaveDto> GetAsync(Guid id);

        Task<LeaveDto> GetStudentActiveLeaveAsync(Guid studentId);

        Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input);

        Task DeleteAsync(Guid id);

        Task<LeaveDto> CreateAsync(LeaveCreateDto input);

        Task<int> BulkCreateAsync(LeaveBulkCreateDto input);

        Task<LeaveDto> UpdateAsync(Guid id, LeaveUpdateDto input);

        /// <summary>
        /// Takes the same LeaveUpdateDto as UpdateAsync.
        /// </summary>
        Task<LeaveDto> ExtendAsync(Guid id, LeaveUpdateDto input);

        Task ReportBackAfterLeaveAsync(Guid id);
    }
}
