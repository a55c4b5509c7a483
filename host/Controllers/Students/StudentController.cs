/*
 * Exposes the student API under api/app/students as a thin layer over IStudentsAppService. It
 * covers CRUD, a detailed read with navigation properties, a read by user id, nine lookups, two
 * Excel exports and two imports, a sample import file, serial numbers, class membership checks,
 * file upload and download, attachments and certificates. Every action forwards to the service and
 * returns its task. The one exception is the Excel upload, which first wraps the uploaded stream
 * in an ImportFileInput.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Volo.Abp.Content;
using Zaltavan.School.AppFileDescriptors;
using Zaltavan.School.Attachments;
using Zaltavan.School.Shared;
using Zaltavan.School.Students;

namespace Zaltavan.School.Controllers.Students;

[RemoteService]
[Area("app")]
[ControllerName("Student")]
[Route("api/app/students")]
public class StudentController : AbpController, IStudentsAppService
{
    /// <summary>
    /// Injected once and used by every action and by the explicit interface method below.
    /// </summary>
    protected IStudentsAppService _studentsAppService;

    public StudentController(IStudentsAppService studentsAppService)
    {
        _studentsAppService = studentsAppService;
    }

    [HttpGet]
    public virtual Task<PagedResultDto<StudentWithNavigationPropertiesDto>> GetListAsync(GetStudentsInput input)
    {
        return _studentsAppService.GetListAsync(input);
    }

    [HttpGet]
    [Route("with-navigation-properties/{id}")]
    public virtual Task<StudentWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return _studentsAppService.GetWithNavigationPropertiesAsync(id);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<StudentDto> GetAsync(Guid id)
    {
        return _studentsAppService.GetAsync(id);
    }

    /// <summary>
    /// The literal by-user prefix keeps this route apart from {id}, and the id goes to
    /// GetByUserAsync instead of GetAsync.
    /// </summary>
    [HttpGet]
    [Route("by-user/{id}")]
    public virtual Task<StudentDto> GetByUserAsync(Guid id)
    {
        return _studentsAppService.GetByUserAsync(id);
    }

    /// <summary>
    /// Nine lookups follow, each a GET on its own literal path that returns paged
    /// LookupDto&lt;Guid&gt; items for a LookupRequestDto taken from query values; only the service
    /// method differs.
    /// </summary>
    [HttpGet]
    [Route("identity-user-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input)
    {
        return _studentsAppService.GetAppUserLookupAsync(input);
    }

    [HttpGet]
    [Route("term-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetTermLookupAsync(LookupRequestDto input)
    {
        return _studentsAppService.GetTermLookupAsync(input);
    }

    [HttpGet]
    [Route("grade-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetGradeLookupAsync(LookupRequestDto input)
    {
        return _studentsAppService.GetGradeLookupAsync(input);
    }

    [HttpGet]
    [Route("class-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetClassLookupAsync(LookupRequestDto input)
    {
        return _studentsAppService.GetClassLookupAsync(input);
    }

    [HttpGet]
    [Route("contact-way-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetContactWayLookupAsync(LookupRequestDto input)
    {
        return _studentsAppService.GetContactWayLookupAsync(input);
    }

    [HttpGet]
    [Route("school-unit-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetSchoolUnitLookupAsync(LookupRequestDto input)
    {
        return _studentsAppService.GetSchoolUnitLookupAsync(input);
    }

    [HttpGet]
    [Route("age-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetAgeLookupAsync(LookupRequestDto input)
    {
        return _studentsAppService.GetAgeLookupAsync(input);
    }

    [HttpGet]
    [Route("school-grade-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetSchoolGradeLookupAsync(LookupRequestDto input)
    {
        return _studentsAppService.GetSchoolGradeLookupAsync(input);
    }

    [HttpGet]
    [Route("room-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetRoomLookupAsync(LookupRequestDto input)
    {
        return _studentsAppService.GetRoomLookupAsync(input);
    }

    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _studentsAppService.DeleteAsync(id);
    }

    [HttpPost]
    public virtual Task<StudentDto> CreateAsync(StudentCreateDto input)
    {
        return _studentsAppService.CreateAsync(input);
    }

    [HttpPut]
    [Route("{id}")]
    public virtual Task<StudentDto> UpdateAsync(Guid id, StudentUpdateDto input)
    {
        return _studentsAppService.UpdateAsync(id, input);
    }

    /// <summary>
    /// Both Excel exports take the same GetStudentsInput as the list, so a file can follow the
    /// filter a client already uses; the service returns it as a FileDto.
    /// </summary>
    [HttpGet]
    [Route("as-excel-file")]
    public virtual Task<FileDto> GetListToExcelAsync(GetStudentsInput input)
    {
        return _studentsAppService.GetListToExcelAsync(input);
    }

    [HttpGet]
    [Route("contact-persons-as-excel-file")]
    public virtual Task<FileDto> GetContactPersonListToExcelAsync(GetStudentsInput input)
    {
        return _studentsAppService.GetContactPersonListToExcelAsync(input);
    }

    /// <summary>
    /// POST asks the service to generate a serial number for the route id and returns it as a
    /// string.
    /// </summary>
    [HttpPost]
    [Route("{id}/serial-number")]
    public virtual Task<string> GenerateSerialNumberAsync(Guid id)
    {
        return _studentsAppService.GenerateSerialNumberAsync(id);
    }

    /// <summary>
    /// Both class routes nest classId under studentId; GetStudentClassAsync returns a
    /// StudentClassDto while IsInClassAsync returns only a bool.
    /// </summary>
    [HttpGet]
    [Route("{studentId}/classes/{classId}")]
    public virtual Task<StudentClassDto> GetStudentClassAsync(Guid studentId, Guid classId)
    {
        return _studentsAppService.GetStudentClassAsync(studentId, classId);
    }

    [HttpGet]
    [Route("{studentId}/is-in-class/{classId}")]
    public virtual Task<bool> IsInClassAsync(Guid studentId, Guid classId)
    {
        return _studentsAppService.IsInClassAsync(studentId, classId);
    }

    [HttpGet]
    [Route("download-token")]
    public virtual Task<DownloadTokenResultDto> GetDownloadTokenAsync()
    {
        return _studentsAppService.GetDownloadTokenAsync();
    }

    [HttpGet]
    [Route("import-sample-excel-file")]
    public virtual Task<IRemoteStreamContent> GetImportStudentSampleExcelFileAsync(StudentExcelDownloadDto input)
    {
        return _studentsAppService.GetImportStudentSampleExcelFileAsync(input);
    }

    /// <summary>
    /// Accepts students already parsed into StudentCreateDto items and returns the service's int;
    /// the excel-import action below takes the raw file instead.
    /// </summary>
    [HttpPost]
    [Route("import")]
    public virtual Task<int> CreateByImportAsync(List<StudentCreateDto> input)
    {
        return _studentsAppService.CreateByImportAsync(input);
    }

    // The Excel file comes as a multipart upload.
    [HttpPost]
    [Route("excel-import")]
    public virtual Task<int> CreateByExcelImportAsync(IRemoteStreamContent file)
    {
        // Only the upload's stream is passed on; other data that IRemoteStreamContent carries,
        // such as the file name and content type, does not reach the service.
        return _studentsAppService.CreateByExcelImportAsync(new ImportFileInput { Content = file.GetStream() });
    }

    /// <summary>
    /// The explicit implementation satisfies IStudentsAppService without becoming a public action,
    /// so MVC exposes only the IRemoteStreamContent overload above, while callers of the interface
    /// still reach the service with an ImportFileInput.
    /// </summary>
    Task<int> IStudentsAppService.CreateByExcelImportAsync(ImportFileInput input)
    {
        return _studentsAppService.CreateByExcelImportAsync(input);
    }

    /// <summary>
    /// POST and GET share the file path and differ by verb: POST uploads an IRemoteStreamContent
    /// and returns an AppFileDescriptorDto, and GET takes a GetFileInput and returns the file as
    /// IRemoteStreamContent.
    /// </summary>
    [HttpPost]
    [Route("file")]
    public virtual Task<AppFileDescriptorDto> UploadFileAsync(IRemoteStreamContent input)
    {
        return _studentsAppService.UploadFileAsync(input);
    }

    [HttpGet]
    [Route("file")]
    public virtual Task<IRemoteStreamContent> GetFileAsync(GetFileInput input)
    {
        return _studentsAppService.GetFileAsync(input);
    }

    [HttpPost]
    [Route("attachments")]
    public virtual Task<List<AttachmentDto>> CreateAttachmentsAsync(AttachmentCreateBulkDto input)
    {
        return _studentsAppService.CreateAttachmentsAsync(input);
    }

    /// <summary>
    /// certificates takes GetStudentCertificatesInput and certificate takes CreateCertificateInput;
    /// both are POST and both return a FileDto.
    /// </summary>
    [HttpPost]
    [Route("certificates")]
    public virtual Task<FileDto> GetStudentCertificatesAsync(GetStudentCertificatesInput input)
    {
        return _studentsAppService.GetStudentCertificatesAsync(input);
    }

    [HttpPost]
    [Route("certificate")]
    public virtual Task<FileDto> CreateCertificateAsync(CreateCertificateInput input)
    {
        return _studentsAppService.CreateCertificateAsync(input);
    }
}
