/*
 * Exposes list, read, create, update and delete for school units, working with the unit repository
 * directly and with no domain manager in between. ObjectMapper converts both ways: create builds a
 * new entity from the input, and update maps the input onto the loaded entity. The class attribute
 * requires the default units permission for every call, and writes add Create, Edit or Delete.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Zaltavan.School.Permissions;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Schools;
using static Zaltavan.School.Permissions.SchoolPermissions;
namespace Zaltavan.School.Schools;

[RemoteService(IsEnabled = false)]
[Authorize(SchoolPermissions.SchoolUnits.Default)]
public class SchoolUnitAppService :
    ApplicationService,
    ISchoolUnitAppService
{
    private readonly ISchoolUnitRepository _schoolUnitRepository;

    public SchoolUnitAppService(ISchoolUnitRepository schoolUnitRepository)
    {
        _schoolUnitRepository = schoolUnitRepository;
    }

    public virtual async Task<PagedResultDto<SchoolUnitDto>> GetListAsync(GetSchoolUnitsInput input)
    {
        // The total uses the same filters as the page query but no paging, so it counts every
        // matching unit.
        var totalCount = await _schoolUnitRepository.GetCountAsync(input.FilterText, input.Name, input.FullName, input.Description, input.DisplayOrderMin, input.DisplayOrderMax);
        var items = await _schoolUnitRepository.GetListAsync(input.FilterText, input.Name, input.FullName, input.Description, input.DisplayOrderMin, input.DisplayOrderMax, input.Sorting, input.MaxResultCount, input.SkipCount);

        return new PagedResultDto<SchoolUnitDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<SchoolUnit>, List<SchoolUnitDto>>(items)
        };
    }

    public virtual async Task<SchoolUnitDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<SchoolUnit, SchoolUnitDto>(await _schoolUnitRepository.GetAsync(id));
    }

    [Authorize(SchoolPermissions.SchoolUnits.Delete)]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _schoolUnitRepository.DeleteAsync(id);
    }

    [Authorize(SchoolPermissions.SchoolUnits.Create)]
    public virtual async Task<SchoolUnitDto> CreateAsync(SchoolUnitCreateDto input)
    {
        var schoolUnit = ObjectMapper.Map<SchoolUnitCreateDto, SchoolUnit>(input);
        // The tenant comes from the current request context, not from the input; in the host
        // context it is null.
        schoolUnit.TenantId = CurrentTenant.Id;
        // Passing true saves changes at once, so the insert is written before the DTO is built.
        schoolUnit = await _schoolUnitRepository.InsertAsync(schoolUnit, true);
        return ObjectMapper.Map<SchoolUnit, SchoolUnitDto>(schoolUnit);
    }

    [Authorize(SchoolPermissions.SchoolUnits.Edit)]
    public virtual async Task<SchoolUnitDto> UpdateAsync(Guid id, SchoolUnitUpdateDto input)
    {
        // The repository's GetAsync throws when no unit has this id, so a missing id stops the
        // update before any mapping.
        var schoolUnit = await _schoolUnitRepository.GetAsync(id);
        // Maps into the loaded entity instead of creating a new one, so properties the mapping
        // does not set keep their stored values.
        ObjectMapper.Map(input, schoolUnit);
        schoolUnit = await _schoolUnitRepository.UpdateAsync(schoolUnit);
        return ObjectMapper.Map<SchoolUnit, SchoolUnitDto>(schoolUnit);
    }
}
