/*
 * Serves student-class CRUD under api/app/student-classes by forwarding each call to
 * IStudentClassAppService and returning its task unawaited, so results and exceptions pass through
 * unchanged. Implementing the interface keeps the action signatures in step with the service.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Students;

namespace Zaltavan.School.Controllers.Students;

[RemoteService]
[Area("app")]
[ControllerName("StudentClass")]
[Route("api/app/student-classes")]
public class StudentClassController : AbpController, IStudentClassAppService
{
    protected IStudentClassAppService _studentClassAppService;

    public StudentClassController(IStudentClassAppService studentClassAppService)
    {
        _studentClassAppService = studentClassAppService;
    }

    /// <summary>
    /// A bare GET lists classes, with GetStudentClassesInput filled from query values; a GET with
    /// an id segment goes to GetAsync instead.
    /// </summary>
    [HttpGet]
    public virtual Task<PagedResultDto<StudentClassDto>> GetListAsync(GetStudentClassesInput input)
    {
        return _studentClassAppService.GetListAsync(input);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<StudentClassDto> GetAsync(Guid id)
    {
        return _studentClassAppService.GetAsync(id);
    }

    [HttpPost]
    public virtual Task<StudentClassDto> CreateAsync(StudentClassCreateDto input)
    {
        return _studentClassAppService.CreateAsync(input);
    }

    [HttpPut]
    [Route("{id}")]
    public virtual Task<StudentClassDto> UpdateAsync(Guid id, StudentClassUpdateDto input)
    {
        return _studentClassAppService.UpdateAsync(id, input);
    }

    /// <summary>
    /// DELETE with the id in the route; the response has no body of its own, only the completion of
    /// the service's task.
    /// </summary>
    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _studentClassAppService.DeleteAsync(id);
    }
}
