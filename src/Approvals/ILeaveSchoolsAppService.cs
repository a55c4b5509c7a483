/*
 * Application contract for leave-school records: paged listing and single loads, student and user
 * lookups, create, update and delete, and two calls that return a certificate as a FileDto.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Approvals
{
    public interface ILeaveSchoolsAppService : IApplicationService
    {
        Task<PagedResultDto<LeaveSchoolWithNavigationPropertiesDto>> GetListAsync(GetLeaveSchoolsInput input);

        Task<LeaveSchoolWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);

        Task<LeaveSchoolDto> GetAsync(Guid id);

        Task<PagedResultDto<LookupDto<Guid>>> GetStudentLookupAsync(LookupRequestDto input);

        Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input);

        Task DeleteAsync(Guid id);

        Task<LeaveSchoolDto> CreateAsync(LeaveSchoolCreateDto input);

        Task<LeaveSchoolDto> UpdateAsync(Guid id, LeaveSchoolUpdateDto input);

        /// <summary>
        /// Both certificate calls take a student, optional dates and a kind; only the create call
        /// adds a zip file name.
        /// </summary>
        Task<FileDto> GetCertificateAsync(GetCertificateInput input);

        Task<FileDto> CreateCertificateAsync(CreateCertificateInput input);
    }
}
