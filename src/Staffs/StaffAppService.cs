/*
 * Application service for staff records, exposing paged filtered listing, single reads, lookups
 * for choosing a related identity user or job, and permission-guarded create, update and delete.
 * Listing and lookups each run a count and a page over the same filter, so the total covers every
 * match while the items hold one page. Create and update first save the staff entity, then pass
 * any supplied file ids to CreateAttachmentsAsync. That method builds "Staff" attachment rows from
 * the file service's metadata, inserts them in one batch and returns every attachment of that
 * staff member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Permissions;
using Zaltavan.School.Shared;
using Volo.Abp.Domain.Repositories;
using Zaltavan.School.Staffs;
using Volo.Abp.Identity;

using EasyAbp.FileManagement.Files;
using Zaltavan.School.Attachments;
using EasyAbp.FileManagement.Files.Dtos;

namespace Zaltavan.School.Staffs;

[RemoteService(IsEnabled = false)]
[Authorize(SchoolPermissions.Staffs.Default)]
public class StaffAppService : ApplicationService, IStaffAppService
{
    private readonly IStaffRepository _staffRepository;
    /// <summary>
    /// Used only by GetAppUserLookupAsync to offer identity users by name.
    /// </summary>
    private readonly IRepository<Volo.Abp.Identity.IdentityUser, Guid> _appUserRepository;
    private readonly IRepository<Job, Guid> _jobRepository;
    private readonly IAttachmentRepository _attachmentRepository;
    private readonly IFileAppService _fileService;

    public StaffAppService(IStaffRepository staffRepository, IRepository<Volo.Abp.Identity.IdentityUser, Guid> appUserRepository, IRepository<Job, Guid> jobRepository, IAttachmentRepository attachmentRepository, IFileAppService fileService)
    {
        _staffRepository = staffRepository;
        _appUserRepository = appUserRepository;
        _jobRepository = jobRepository;
        _attachmentRepository = attachmentRepository;
        _fileService = fileService;
    }

    public virtual async Task<PagedResultDto<StaffWithNavigationPropertiesDto>> GetListAsync(GetStaffsInput input)
    {
        // Both calls get the same filters, so TotalCount counts every matching staff member while
        // items holds only the requested page.
        var totalCount = await _staffRepository.GetCountAsync(input.FilterText, input.Name, input.Surname, input.FullName, input.SerialNumber, input.Gender, input.PhoneNumber, input.IDNumber, input.OnboardDateMin, input.OnboardDateMax, input.DepartureDateMin, input.DepartureDateMax, input.AppUserId, input.JobId);
        var items = await _staffRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Name, input.Surname, input.FullName, input.SerialNumber, input.Gender, input.PhoneNumber, input.IDNumber, input.OnboardDateMin, input.OnboardDateMax, input.DepartureDateMin, input.DepartureDateMax, input.AppUserId, input.JobId, input.Sorting, input.MaxResultCount, input.SkipCount);

        return new PagedResultDto<StaffWithNavigationPropertiesDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<StaffWithNavigationProperties>, List<StaffWithNavigationPropertiesDto>>(items)
        };
    }

    public virtual async Task<StaffWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return ObjectMapper.Map<StaffWithNavigationProperties, StaffWithNavigationPropertiesDto>
            (await _staffRepository.GetWithNavigationPropertiesAsync(id));
    }

    public virtual async Task<StaffDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<Staff, StaffDto>(await _staffRepository.GetAsync(id));
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input)
    {
        // The name filter applies only when Filter is not blank; while it applies, users with a
        // null Name are excluded.
        var query = (await _appUserRepository.GetQueryableAsync()).WhereIf(!string.IsNullOrWhiteSpace(input.Filter), x => x.Name != null && x.Name.Contains(input.Filter));

        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Volo.Abp.Identity.IdentityUser>();
        // The count runs on the unpaged query, so with 45 matches and MaxResultCount 10 the result
        // has 10 items and a TotalCount of 45.
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<Volo.Abp.Identity.IdentityUser>, List<LookupDto<Guid>>>(lookupData)
        };
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetJobLookupAsync(LookupRequestDto input)
    {
        // Same filter, paging and count pattern as the user lookup, applied to jobs by name.
        var query = (await _jobRepository.GetQueryableAsync()).WhereIf(!string.IsNullOrWhiteSpace(input.Filter), x => x.Name != null && x.Name.Contains(input.Filter));

        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Job>();
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<Job>, List<LookupDto<Guid>>>(lookupData)
        };
    }

    [Authorize(SchoolPermissions.Staffs.Delete)]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _staffRepository.DeleteAsync(id);
    }

    [Authorize(SchoolPermissions.Staffs.Create)]
    public virtual async Task<StaffDto> CreateAsync(StaffCreateDto input)
    {
        var staff = ObjectMapper.Map<StaffCreateDto, Staff>(input);
        // The staff row takes the caller's tenant, which is null for a host-side caller.
        staff.TenantId = CurrentTenant.Id;

        // autoSave flushes the insert, so the row is saved before any attachment refers to
        // staff.Id.
        staff = await _staffRepository.InsertAsync(staff, autoSave: true);

        // An empty FileIds list skips the attachment step.
        if (input.FileIds.Count > 0)
        {
            var createInput = new AttachmentCreateBulkDto
            {
                EntityId = staff.Id,
                EntityType = "Staff",
                FileIds = input.FileIds,
            };
            await CreateAttachmentsAsync(createInput);
        }
        return ObjectMapper.Map<Staff, StaffDto>(staff);
    }

    [Authorize(SchoolPermissions.Staffs.Edit)]
    public virtual async Task<StaffDto> UpdateAsync(Guid id, StaffUpdateDto input)
    {
        var staff = await _staffRepository.GetAsync(id);
        // Mapping onto the loaded entity overwrites its properties in place, so the tracked entity
        // is what gets updated.
        ObjectMapper.Map(input, staff);

        staff = await _staffRepository.UpdateAsync(staff);
        // Supplied file ids add new attachments; this path does not remove existing attachments.
        if (input.FileIds.Count > 0)
        {
            var createInput = new AttachmentCreateBulkDto
            {
                EntityId = staff.Id,
                EntityType = "Staff",
                FileIds = input.FileIds,
            };
            await CreateAttachmentsAsync(createInput);
        }
        return ObjectMapper.Map<Staff, StaffDto>(staff);
    }

    [Authorize(SchoolPermissions.Staffs.Create)]
    public virtual async Task<List<AttachmentDto>> CreateAttachmentsAsync(AttachmentCreateBulkDto input)
    {
        var attachments = new List<Attachment>();
        // displayOrder goes up before each use, so three files get orders 1, 2 and 3. Each call
        // starts again at 1, so a later call repeats orders already in use.
        var displayOrder = 0;
        foreach (var fileId in input.FileIds)
        {
            // Files are fetched one at a time; each attachment copies the file's name, id and MIME
            // type.
            var file = await _fileService.GetAsync(fileId);
            displayOrder++;
            var attachment = new Attachment(GuidGenerator.Create(), file.FileName, description: null,
                entityType: "Staff",
                entityId: input.EntityId,
                group: input.Group,
                fileId: file.Id,
                mimeType: file.MimeType,
                displayOrder: displayOrder);

            attachments.Add(attachment);
        }

        // All rows go in one batch after the loop, so a failed file lookup means none of them are
        // inserted.
        await _attachmentRepository.InsertManyAsync(attachments, autoSave: true);

        // The read-back filters only by entity type and id, so it returns older attachments of
        // this staff member as well as the new ones.
        var getInput = new GetAttachmentsInput { EntityId = input.EntityId, EntityType = "Staff" };
        var result = await _attachmentRepository.GetListAsync(
            getInput.FilterText,
            getInput.Name,
            getInput.Description,
            getInput.EntityType,
            getInput.EntityId,
            getInput.Group,
            getInput.FileId,
            getInput.MimeType,
            getInput.DisplayOrderMin,
            getInput.DisplayOrderMax,
            null,
            int.MaxValue,
            0);

        return ObjectMapper.Map<List<Attachment>, List<AttachmentDto>>(result);
    }
}
