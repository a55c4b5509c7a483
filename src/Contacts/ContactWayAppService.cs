/*
 * Creates, reads, lists, updates and deletes contact ways by passing each call to the contact way
 * repository, with entities and DTOs converted by the object mapper. Reading needs the class-level
 * permission, and delete, create and edit each need an extra one.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Contacts;

[RemoteService(IsEnabled = false)]
[Authorize("School.ContactWays")]
public class ContactWayAppService : ApplicationService, IContactWayAppService
{
    private readonly IContactWayRepository _contactWayRepository;

    public ContactWayAppService(IContactWayRepository contactWayRepository)
    {
        _contactWayRepository = contactWayRepository;
    }

    /// <summary>
    /// TotalCount comes from a separate count with the same filters that skips paging, so it gives
    /// the number of all matches while Items holds at most MaxResultCount of them.
    /// </summary>
    public virtual async Task<PagedResultDto<ContactWayDto>> GetListAsync(GetContactWaysInput input)
    {
        var totalCount = await _contactWayRepository.GetCountAsync(input.FilterText, input.Name, input.DisplayName,
            input.Description, input.DisplayOrderMin, input.DisplayOrderMax);
        var items = await _contactWayRepository.GetListAsync(input.FilterText, input.Name, input.DisplayName,
            input.Description, input.DisplayOrderMin, input.DisplayOrderMax, input.Sorting, input.MaxResultCount,
            input.SkipCount);

        return new PagedResultDto<ContactWayDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<ContactWay>, List<ContactWayDto>>(items)
        };
    }

    public virtual async Task<ContactWayDto> GetAsync(Guid id)
    {
        return
            ObjectMapper.Map<ContactWay, ContactWayDto>(await _contactWayRepository.GetAsync(id));
    }

    [Authorize("School.ContactWays.Delete")]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _contactWayRepository.DeleteAsync(id);
    }

    [Authorize("School.ContactWays.Create")]
    public virtual async Task<ContactWayDto> CreateAsync(ContactWayCreateDto input)
    {
        var contactWay = ObjectMapper.Map<ContactWayCreateDto, ContactWay>(input);
        // The tenant is set from the current context after mapping, so a tenant value in the input
        // never reaches the stored entity.
        contactWay.TenantId = CurrentTenant.Id;

        // autoSave writes the insert at once instead of waiting for the unit of work to end.
        contactWay = await _contactWayRepository.InsertAsync(contactWay, autoSave: true);
        return ObjectMapper.Map<ContactWay, ContactWayDto>(contactWay);
    }

    [Authorize("School.ContactWays.Edit")]
    public virtual async Task<ContactWayDto> UpdateAsync(Guid id, ContactWayUpdateDto input)
    {
        // An unknown id makes GetAsync throw before anything is mapped or saved.
        var contactWay = await _contactWayRepository.GetAsync(id);
        ObjectMapper.Map(input, contactWay);

        contactWay = await _contactWayRepository.UpdateAsync(contactWay);
        return ObjectMapper.Map<ContactWay, ContactWayDto>(contactWay);
    }
}
