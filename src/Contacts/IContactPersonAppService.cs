/*
 * Declares the contact person application service: paged listing, an export, single reads with the
 * linked student, a student lookup, and create, update and delete.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Contacts;

public interface IContactPersonAppService : IApplicationService
{
    Task<PagedResultDto<ContactPersonWithNavigationPropertiesDto>> GetListAsync(GetContactPersonsInput input);
    /// <summary>
    /// Takes the same filters as GetListAsync and returns the result as a FileDto for download.
    /// </summary>
    Task<FileDto> GetListToExcelAsync(GetContactPersonsInput input);
    Task<ContactPersonWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<ContactPersonDto> GetAsync(Guid id);
    Task<PagedResultDto<LookupDto<Guid>>> GetStudentLookupAsync(LookupRequestDto input);
    Task DeleteAsync(Guid id);
    Task<ContactPersonDto> CreateAsync(ContactPersonCreateDto input);
    Task<ContactPersonDto> UpdateAsync(Guid id, ContactPersonUpdateDto input);
}
