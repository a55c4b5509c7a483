/*
 * Application service contract for staff records. It covers listing with linked user and job,
 * single reads, create, update and delete, lookups for the user and job fields, and bulk
 * attachment creation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Attachments;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Staffs;

public interface IStaffAppService : IApplicationService
{
    Task<PagedResultDto<StaffWithNavigationPropertiesDto>> GetListAsync(GetStaffsInput input);
    Task<StaffWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<StaffDto> GetAsync(Guid id);
    /// <summary>
    /// Both lookups take LookupRequestDto and return id-keyed LookupDto pages to fill the AppUserId
    /// and JobId choices.
    /// </summary>
    Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetJobLookupAsync(LookupRequestDto input);
    Task DeleteAsync(Guid id);
    Task<StaffDto> CreateAsync(StaffCreateDto input);
    Task<StaffDto> UpdateAsync(Guid id, StaffUpdateDto input);
    /// <summary>
    /// Creates several attachments from one bulk request and returns them.
    /// </summary>
    Task<List<AttachmentDto>> CreateAttachmentsAsync(AttachmentCreateBulkDto input);
}
