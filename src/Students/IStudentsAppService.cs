/*
 * Application-service contract for the student screens. It covers reads of students with or
 * without related records, create, update and delete, lookups of related records for pickers, and
 * file upload and download through download tokens. It also offers spreadsheet export, import from
 * parsed rows or an uploaded stream, serial number generation, class membership queries, and
 * certificate files. List, export and certificate queries share the GetStudentsInput filters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Content;
using Zaltavan.School.AppFileDescriptors;
using Zaltavan.School.Attachments;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Students;

public interface IStudentsAppService : IApplicationService
{
    Task<PagedResultDto<StudentWithNavigationPropertiesDto>> GetListAsync(GetStudentsInput input);
    Task<StudentWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<StudentDto> GetAsync(Guid id);
    Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetTermLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetGradeLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetClassLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetContactWayLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetSchoolUnitLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetAgeLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetSchoolGradeLookupAsync(LookupRequestDto input);
    Task DeleteAsync(Guid id);
    Task<StudentDto> CreateAsync(StudentCreateDto input);
    Task<StudentDto> UpdateAsync(Guid id, StudentUpdateDto input);
    /// <summary>
    /// GetFileAsync takes its download token inside GetFileInput, and
    /// GetImportStudentSampleExcelFileAsync takes one inside StudentExcelDownloadDto;
    /// GetDownloadTokenAsync is the only method here that returns a DownloadTokenResultDto.
    /// </summary>
    Task<IRemoteStreamContent> GetFileAsync(GetFileInput input);
    Task<AppFileDescriptorDto> UploadFileAsync(IRemoteStreamContent input);
    Task<DownloadTokenResultDto> GetDownloadTokenAsync();
    Task<List<AttachmentDto>> CreateAttachmentsAsync(AttachmentCreateBulkDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetRoomLookupAsync(LookupRequestDto input);
    Task<StudentDto> GetByUserAsync(Guid id);
    /// <summary>
    /// Both exports take the same filters as GetListAsync and return a FileDto rather than a page.
    /// </summary>
    Task<FileDto> GetListToExcelAsync(GetStudentsInput input);
    Task<FileDto> GetContactPersonListToExcelAsync(GetStudentsInput input);
    Task<string> GenerateSerialNumberAsync(Guid id);
    Task<StudentClassDto> GetStudentClassAsync(Guid studentId, Guid classId);
    Task<bool> IsInClassAsync(Guid studentId, Guid classId);
    Task<IRemoteStreamContent> GetImportStudentSampleExcelFileAsync(StudentExcelDownloadDto input);
    /// <summary>
    /// Both imports return an int. CreateByImportAsync takes rows already parsed into
    /// StudentCreateDto, while CreateByExcelImportAsync takes the raw stream in ImportFileInput.
    /// </summary>
    Task<int> CreateByImportAsync(List<StudentCreateDto> input);
    Task<int> CreateByExcelImportAsync(ImportFileInput input);
    Task<FileDto> GetStudentCertificatesAsync(GetStudentCertificatesInput input);
    Task<FileDto> CreateCertificateAsync(CreateCertificateInput input);
}
