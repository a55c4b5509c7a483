/*
 * Declares the class-staff application service: paged listing and single reads that include the
 * linked class and staff member, a plain read by id, and create, update and delete.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Classes
{
    public interface IClassStaffsAppService : IApplicationService
    {
        Task<PagedResultDto<ClassStaffWithNavigationPropertiesDto>> GetListAsync(GetClassStaffsInput input);

        Task<ClassStaffWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);

        Task<ClassStaffDto> GetAsync(Guid id);

        /// <summary>
        /// The class and staff lookups return pages of id-and-text pairs, used to choose the
        /// ClassId and StaffId of an assignment.
        /// </summary>
        Task<PagedResultDto<LookupDto<Guid>>> GetClassLookupAsync(LookupRequestDto input);

        Task<PagedResultDto<LookupDto<Guid>>> GetStaffLookupAsync(LookupRequestDto input);

        Task DeleteAsync(Guid id);

        Task<ClassStaffDto> CreateAsync(ClassStaffCreateDto input);

        Task<ClassStaffDto> UpdateAsync(Guid id, ClassStaffUpdateDto input);
    }
}
