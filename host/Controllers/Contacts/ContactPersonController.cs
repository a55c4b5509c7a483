/*
 * Exposes contact persons under api/app/contact-persons, forwarding each action to
 * IContactPersonAppService and returning its task. Besides list, read, create, update and delete,
 * it serves the filtered list as an Excel file. It also offers a read with navigation properties
 * and a paged student lookup.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Contacts;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Controllers.Contacts;

[RemoteService]
[Area("app")]
[ControllerName("ContactPerson")]
[Route("api/app/contact-persons")]
public class ContactPersonController : AbpController, IContactPersonAppService
{
    /// <summary>
    /// Set once in the constructor and used by every action.
    /// </summary>
    protected IContactPersonAppService _contactPersonAppService;

    public ContactPersonController(IContactPersonAppService contactPersonAppService)
    {
        _contactPersonAppService = contactPersonAppService;
    }

    [HttpGet]
    public virtual Task<PagedResultDto<ContactPersonWithNavigationPropertiesDto>> GetListAsync(GetContactPersonsInput input)
    {
        return _contactPersonAppService.GetListAsync(input);
    }

    /// <summary>
    /// Takes the same GetContactPersonsInput as GetListAsync, so one filter yields either a page of
    /// rows or a file. The file comes back from the service as a FileDto, and the literal
    /// as-excel-file segment outranks "{id}".
    /// </summary>
    [HttpGet]
    [Route("as-excel-file")]
    public virtual Task<FileDto> GetListToExcelAsync(GetContactPersonsInput input)
    {
        return _contactPersonAppService.GetListToExcelAsync(input);
    }

    [HttpGet]
    [Route("with-navigation-properties/{id}")]
    public virtual Task<ContactPersonWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return _contactPersonAppService.GetWithNavigationPropertiesAsync(id);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<ContactPersonDto> GetAsync(Guid id)
    {
        return _contactPersonAppService.GetAsync(id);
    }

    /// <summary>
    /// The literal "student-lookup" segment outranks "{id}", so it is never parsed as a contact
    /// person id.
    /// </summary>
    [HttpGet]
    [Route("student-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetStudentLookupAsync(LookupRequestDto input)
    {
        return _contactPersonAppService.GetStudentLookupAsync(input);
    }

    [HttpPost]
    public virtual Task<ContactPersonDto> CreateAsync(ContactPersonCreateDto input)
    {
        return _contactPersonAppService.CreateAsync(input);
    }

    [HttpPut]
    [Route("{id}")]
    public virtual Task<ContactPersonDto> UpdateAsync(Guid id, ContactPersonUpdateDto input)
    {
        return _contactPersonAppService.UpdateAsync(id, input);
    }

    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _contactPersonAppService.DeleteAsync(id);
    }
}
