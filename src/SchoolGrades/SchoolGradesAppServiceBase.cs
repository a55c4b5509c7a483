/*
 * Implements listing, reading, creating, updating and deleting of school grades, converting
 * entities to DTOs with the inherited ObjectMapper. Reads and deletes go straight to the grade
 * repository, while creates and updates go through the grade manager with the fields passed one by
 * one. Every method needs the default grades permission from the class attribute, and each write
 * method adds a narrower one. Members are virtual and the fields protected, so a subclass can
 * override or reuse them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Zaltavan.School.Permissions;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Zaltavan.School.Schools;
using Zaltavan.School.SchoolGrades;
using static Zaltavan.School.Permissions.SchoolPermissions;
namespace Zaltavan.School.SchoolGrades;

/// <summary>
/// Keeps ABP from publishing this class as an automatic HTTP API controller.
/// </summary>
[RemoteService(IsEnabled = false)]
[Authorize(SchoolPermissions.SchoolGrades.Default)]
public abstract class SchoolGradesAppServiceBase : SchoolAppService
{
    protected ISchoolGradeRepository _schoolGradeRepository;
    protected SchoolGradeManager _schoolGradeManager;

    public SchoolGradesAppServiceBase(ISchoolGradeRepository schoolGradeRepository, SchoolGradeManager schoolGradeManager)
    {
        _schoolGradeRepository = schoolGradeRepository;
        _schoolGradeManager = schoolGradeManager;
    }

    public virtual async Task<PagedResultDto<SchoolGradeDto>> GetListAsync(GetSchoolGradesInput input)
    {
        // Count and page take the same filter arguments, so TotalCount covers all matches across
        // pages while items holds at most MaxResultCount grades after SkipCount.
        var totalCount = await _schoolGradeRepository.GetCountAsync(input.FilterText, input.Name, input.Description, input.Stage, input.Group, input.ProcessSequenceMin, input.ProcessSequenceMax);
        var items = await _schoolGradeRepository.GetListAsync(input.FilterText, input.Name, input.Description, input.Stage, input.Group, input.ProcessSequenceMin, input.ProcessSequenceMax, input.Sorting, input.MaxResultCount, input.SkipCount);

        return new PagedResultDto<SchoolGradeDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<SchoolGrade>, List<SchoolGradeDto>>(items)
        };
    }

    public virtual async Task<SchoolGradeDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<SchoolGrade, SchoolGradeDto>(await _schoolGradeRepository.GetAsync(id));
    }

    [Authorize(SchoolPermissions.SchoolGrades.Delete)]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _schoolGradeRepository.DeleteAsync(id);
    }

    [Authorize(SchoolPermissions.SchoolGrades.Create)]
    public virtual async Task<SchoolGradeDto> CreateAsync(SchoolGradeCreateDto input)
    {
        // The manager receives the input fields individually and returns the grade, which is then
        // mapped for the caller.
        var schoolGrade = await _schoolGradeManager.CreateAsync(
            input.Name, input.ProcessSequence, input.Description, input.Stage, input.Group
        );

        return ObjectMapper.Map<SchoolGrade, SchoolGradeDto>(schoolGrade);
    }

    [Authorize(SchoolPermissions.SchoolGrades.Edit)]
    public virtual async Task<SchoolGradeDto> UpdateAsync(Guid id, SchoolGradeUpdateDto input)
    {
        // The ConcurrencyStamp the client last read is handed to the manager together with the new
        // field values.
        var schoolGrade = await _schoolGradeManager.UpdateAsync(
            id, input.Name, input.ProcessSequence, input.Description, input.Stage, input.Group, input.ConcurrencyStamp
        );

        return ObjectMapper.Map<SchoolGrade, SchoolGradeDto>(schoolGrade);
    }

    [Authorize(SchoolPermissions.SchoolGrades.Delete)]
    public virtual async Task DeleteByIdsAsync(List<Guid> schoolgradeIds)
    {
        // Removes the grades whose ids are in the list in a single repository call.
        await _schoolGradeRepository.DeleteManyAsync(schoolgradeIds);
    }

    [Authorize(SchoolPermissions.SchoolGrades.Delete)]
    public virtual async Task DeleteAllAsync(GetSchoolGradesInput input)
    {
        // Takes the list filters without sorting or paging, so the deletion is not limited to one
        // page of results.
        await _schoolGradeRepository.DeleteAllAsync(input.FilterText, input.Name, input.Description, input.Stage, input.Group, input.ProcessSequenceMin, input.ProcessSequenceMax);
    }
}
