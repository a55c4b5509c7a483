/*
 * Manages contact persons linked to students through paged listing with the student attached,
 * single reads, a student lookup, an Excel export, and create, update and delete. Listing and
 * export pass the same filter set to the contact person repository, and the export hands the
 * mapped rows to the injected Excel exporter. Create and update save the entity and then queue a
 * distributed event that carries the tenant, the contact's name, phone number and student, and the
 * registration SMS decision travels with that event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Zaltavan.School.Shared;
using Zaltavan.School.Students;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Content;
using Microsoft.AspNetCore.Authorization;
using Zaltavan.School.Contacts.Exporting;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.ObjectMapping;

namespace Zaltavan.School.Contacts;

[RemoteService(IsEnabled = false)]
[Authorize("School.ContactPersons")]
public class ContactPersonAppService : ApplicationService, IContactPersonAppService
{
    private readonly IContactPersonRepository _contactPersonRepository;
    private readonly IRepository<Student, Guid> _studentRepository;
    private readonly IContactPersonExcelExporter _contactPersonExcelExporter;
    private readonly IDistributedEventBus _distributedEventBus;

    public ContactPersonAppService(
        IContactPersonRepository contactPersonRepository,
        IRepository<Student, Guid> studentRepository,
        IContactPersonExcelExporter contactPersonExcelExporter, IDistributedEventBus distributedEventBus)
    {
        _contactPersonRepository = contactPersonRepository;
        _studentRepository = studentRepository;
        _contactPersonExcelExporter = contactPersonExcelExporter;
        _distributedEventBus = distributedEventBus;
    }

    /// <summary>
    /// Items include the navigation data, while TotalCount comes from a separate count with the
    /// same filters that ignores SkipCount and MaxResultCount.
    /// </summary>
    public virtual async Task<PagedResultDto<ContactPersonWithNavigationPropertiesDto>> GetListAsync(
        GetContactPersonsInput input)
    {
        var totalCount = await _contactPersonRepository.GetCountAsync(input.FilterText, input.Name, input.Surname,
            input.FullName, input.ContactPersonType, input.PhoneNumber, input.Description, input.IsPrimary,
            input.DisplayOrderMin, input.DisplayOrderMax, input.StudentId);

        var items = await _contactPersonRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Name,
            input.Surname, input.FullName, input.ContactPersonType, input.PhoneNumber, input.Description, input.IsPrimary
            , input.DisplayOrderMin, input.DisplayOrderMax, input.StudentId, input.Sorting, input.MaxResultCount,
            input.SkipCount);

        return new PagedResultDto<ContactPersonWithNavigationPropertiesDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<ContactPersonWithNavigationProperties>, List<ContactPersonWithNavigationPropertiesDto>>(items)
        };
    }

    /// <summary>
    /// Reuses the list filters and sorting but writes the paging straight onto the caller's input
    /// object, so afterwards that object holds MaxResultCount int.MaxValue and SkipCount 0.
    /// </summary>
    public virtual async Task<FileDto> GetListToExcelAsync(GetContactPersonsInput input)
    {
        // Lifting the page size and the skip exports every matching row.
        input.MaxResultCount = int.MaxValue;
        input.SkipCount = 0;

        var list = await _contactPersonRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Name,
            input.Surname, input.FullName, input.ContactPersonType, input.PhoneNumber, input.Description, input.IsPrimary
            , input.DisplayOrderMin, input.DisplayOrderMax, input.StudentId, input.Sorting, input.MaxResultCount,
            input.SkipCount);

        var contactPersons = ObjectMapper.Map<List<ContactPersonWithNavigationProperties>, List<ContactPersonWithNavigationPropertiesDto>>(list);

        return _contactPersonExcelExporter.ExportToFile(contactPersons);
    }

    public virtual async Task<ContactPersonWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return ObjectMapper
            .Map<ContactPersonWithNavigationProperties, ContactPersonWithNavigationPropertiesDto>(await _contactPersonRepository
                .GetWithNavigationPropertiesAsync(id));
    }

    public virtual async Task<ContactPersonDto> GetAsync(Guid id)
    {
        return
            ObjectMapper.Map<ContactPerson, ContactPersonDto>(await _contactPersonRepository.GetAsync(id));
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetStudentLookupAsync(LookupRequestDto input)
    {
        // The name filter applies only when Filter has non-whitespace text, and students with a
        // null FullName are dropped only in that case.
        var query = (await _studentRepository.GetQueryableAsync())
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                x => x.FullName != null && x.FullName.Contains(input.Filter));

        // TotalCount counts the filtered query before paging: if 30 students match, SkipCount 10
        // and MaxResultCount 10 return 10 items with a TotalCount of 30.
        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Student>();
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<Student>, List<LookupDto<Guid>>>(lookupData)
        };
    }

    [Authorize("School.ContactPersons.Delete")]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _contactPersonRepository.DeleteAsync(id);
    }

    [Authorize("School.ContactPersons.Create")]
    public virtual async Task<ContactPersonDto> CreateAsync(ContactPersonCreateDto input)
    {
        var contactPerson = ObjectMapper.Map<ContactPersonCreateDto, ContactPerson>(input);
        // The tenant is taken from the current context, not from the input.
        contactPerson.TenantId = CurrentTenant.Id;

        // autoSave writes the insert at once instead of waiting for the unit of work to finish.
        contactPerson = await _contactPersonRepository.InsertAsync(contactPerson, autoSave: true);

        //Check and send register sms
        await _distributedEventBus.PublishAsync(new ContactPersonCreatedEto
        {
            TenantId = contactPerson.TenantId,
            TenantName = CurrentTenant.Name,
            ContactPersonId = contactPerson.Id,
            FullName = contactPerson.FullName,
            StudentId = contactPerson.StudentId,
            IsSendSms = input.IsSendRegistrationSms,
            PhoneNumber = contactPerson.PhoneNumber
        }, onUnitOfWorkComplete: true, useOutbox: true);

        return ObjectMapper.Map<ContactPerson, ContactPersonDto>(contactPerson);
    }

    [Authorize("School.ContactPersons.Edit")]
    public virtual async Task<ContactPersonDto> UpdateAsync(Guid id, ContactPersonUpdateDto input)
    {
        // GetAsync throws when no contact person has this id, so nothing is mapped or saved for an
        // unknown id.
        var contactPerson = await _contactPersonRepository.GetAsync(id);
        ObjectMapper.Map(input, contactPerson);

        contactPerson = await _contactPersonRepository.UpdateAsync(contactPerson);

        //Check and send register sms 
        if (input.IsReSendRegistrationSms)
        {
            await _distributedEventBus.PublishAsync(new ContactPersonUpdatedEto
            {
                TenantId = contactPerson.TenantId,
                TenantName = CurrentTenant.Name,
                ContactPersonId = contactPerson.Id,
                FullName = contactPerson.FullName,
                StudentId = contactPerson.StudentId,
                IsSendSms = input.IsReSendRegistrationSms,
                PhoneNumber = contactPerson.PhoneNumber
            }, onUnitOfWorkComplete: true, useOutbox: true);
        }


        return ObjectMapper.Map<ContactPerson, ContactPersonDto>(contactPerson);
    }
}
