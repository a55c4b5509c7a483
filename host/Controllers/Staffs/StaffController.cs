/*
 * Routes staff requests under api/app/staffs to IStaffAppService: CRUD, a record with its
 * navigation properties, identity-user and job lookups, and bulk attachment creation. Each action
 * forwards its arguments unchanged and returns the service's task, so all rules and errors live in
 * the service.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Attachments;
using Zaltavan.School.Shared;
using Zaltavan.School.Staffs;

namespace Zaltavan.School.Controllers.Staffs;

[RemoteService]
[Area("app")]
[ControllerName("Staff")]
[Route("api/app/staffs")]
public class StaffController : AbpController, IStaffAppService
{
    protected IStaffAppService _staffAppService;

    public StaffController(IStaffAppService staffAppService)
    {
        _staffAppService = staffAppService;
    }

    [HttpGet]
    public virtual Task<PagedResultDto<StaffWithNavigationPropertiesDto>> GetListAsync(GetStaffsInput input)
    {
        return _staffAppService.GetListAsync(input);
    }

    /// <summary>
    /// with-navigation-properties/{id} returns the fuller StaffWithNavigationPropertiesDto, while
    /// {id} alone returns the plain StaffDto; both take the same Guid.
    /// </summary>
    [HttpGet]
    [Route("with-navigation-properties/{id}")]
    public virtual Task<StaffWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return _staffAppService.GetWithNavigationPropertiesAsync(id);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<StaffDto> GetAsync(Guid id)
    {
        return _staffAppService.GetAsync(id);
    }

    /// <summary>
    /// The route segment is identity-user-lookup while the service method is GetAppUserLookupAsync;
    /// clients must call the route name.
    /// </summary>
    [HttpGet]
    [Route("identity-user-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input)
    {
        return _staffAppService.GetAppUserLookupAsync(input);
    }

    [HttpGet]
    [Route("job-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetJobLookupAsync(LookupRequestDto input)
    {
        return _staffAppService.GetJobLookupAsync(input);
    }

    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _staffAppService.DeleteAsync(id);
    }

    [HttpPost]
    public virtual Task<StaffDto> CreateAsync(StaffCreateDto input)
    {
        return _staffAppService.CreateAsync(input);
    }

    [HttpPut]
    [Route("{id}")]
    public virtual Task<StaffDto> UpdateAsync(Guid id, StaffUpdateDto input)
    {
        return _staffAppService.UpdateAsync(id, input);
    }

    /// <summary>
    /// POST .../attachments sends one AttachmentCreateBulkDto in a single call and gets back a list
    /// of AttachmentDto.
    /// </summary>
    [HttpPost]
    [Route("attachments")]
    public virtual Task<List<AttachmentDto>> CreateAttachmentsAsync(AttachmentCreateBulkDto input)
    {
        return _staffAppService.CreateAttachmentsAsync(input);
    }
}
