/*
 * Exposes student class history records under api/app/student-class-histories, mapping GET, POST,
 * PUT and DELETE one for one onto IStudentClassHistoryAppService. Each action only forwards its
 * arguments and returns the service's task, so any checks and errors come from the service.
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
[ControllerName("StudentClassHistory")]
[Route("api/app/student-class-histories")]
public class StudentClassHistoryController : AbpController, IStudentClassHistoryAppService
{
    protected IStudentClassHistoryAppService _studentClassHistoryAppService;

    public StudentClassHistoryController(IStudentClassHistoryAppService studentClassHistoryAppService)
    {
        _studentClassHistoryAppService = studentClassHistoryAppService;
    }

    /// <summary>
    /// The list's paging and filter fields come from GetStudentClassHistoriesInput bound from the
    /// query string, and the result is a PagedResultDto.
    /// </summary>
    [HttpGet]
    public virtual Task<PagedResultDto<StudentClassHistoryDto>> GetListAsync(GetStudentClassHistoriesInput input)
    {
        return _studentClassHistoryAppService.GetListAsync(input);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<StudentClassHistoryDto> GetAsync(Guid id)
    {
        return _studentClassHistoryAppService.GetAsync(id);
    }

    [HttpPost]
    public virtual Task<StudentClassHistoryDto> CreateAsync(StudentClassHistoryCreateDto input)
    {
        return _studentClassHistoryAppService.CreateAsync(input);
    }

    /// <summary>
    /// PUT pairs the route id with a StudentClassHistoryUpdateDto, passes both to UpdateAsync and
    /// returns its StudentClassHistoryDto.
    /// </summary>
    [HttpPut]
    [Route("{id}")]
    public virtual Task<StudentClassHistoryDto> UpdateAsync(Guid id, StudentClassHistoryUpdateDto input)
    {
        return _studentClassHistoryAppService.UpdateAsync(id, input);
    }

    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _studentClassHistoryAppService.DeleteAsync(id);
    }
}
