/*
 * Exposes contact ways under api/app/contact-ways as list, read, create, update and delete
 * actions. Each passes its arguments to IContactWayAppService and returns the service's task
 * without awaiting it, so results and errors come from the service.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Contacts;

namespace Zaltavan.School.Controllers.Contacts;

[RemoteService]
[Area("app")]
[ControllerName("ContactWay")]
[Route("api/app/contact-ways")]
public class ContactWayController : AbpController, IContactWayAppService
{
    /// <summary>
    /// Injected once through the constructor.
    /// </summary>
    protected IContactWayAppService _contactWayAppService;

    public ContactWayController(IContactWayAppService contactWayAppService)
    {
        _contactWayAppService = contactWayAppService;
    }

    /// <summary>
    /// Returns ContactWayDto items directly, since this controller has no navigation-property form.
    /// </summary>
    [HttpGet]
    public virtual Task<PagedResultDto<ContactWayDto>> GetListAsync(GetContactWaysInput input)
    {
        return _contactWayAppService.GetListAsync(input);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<ContactWayDto> GetAsync(Guid id)
    {
        return _contactWayAppService.GetAsync(id);
    }

    [HttpPost]
    public virtual Task<ContactWayDto> CreateAsync(ContactWayCreateDto input)
    {
        return _contactWayAppService.CreateAsync(input);
    }

    /// <summary>
    /// The id in the route picks the record, and ContactWayUpdateDto carries the new values.
    /// </summary>
    [HttpPut]
    [Route("{id}")]
    public virtual Task<ContactWayDto> UpdateAsync(Guid id, ContactWayUpdateDto input)
    {
        return _contactWayAppService.UpdateAsync(id, input);
    }

    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _contactWayAppService.DeleteAsync(id);
    }
}
