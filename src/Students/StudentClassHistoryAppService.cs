/*
 * Handles create, read, update and delete plus filtered paging for records of student-class
 * changes. Access requires the class-level policy, and writes need their own permissions. Listing
 * counts and pages with identical filters, maps the entities, then loads each referenced student
 * and class to fill in display names. Create sets the tenant from the current context before
 * inserting. Update copies every mapped input field onto the stored entity.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Application.Services;
using Volo.Abp.Caching;
using Volo.Abp.ObjectMapping;
using Zaltavan.School.Shared;
using Zaltavan.School.Classes;

namespace Zaltavan.School.Students;

[RemoteService(IsEnabled = false)]
[Authorize("School.StudentClassHistories")]
public class StudentClassHistoryAppService : ApplicationService, IStudentClassHistoryAppService
{
    private readonly IStudentClassHistoryRepository _studentClassHistoryRepository;
    private readonly IStudentRepository _studentRepository;
    private readonly IClassRepository _classRepository;

    public StudentClassHistoryAppService(IStudentClassHistoryRepository studentClassHistoryRepository, IStudentRepository studentRepository, IClassRepository classRepository)
    {
        _studentClassHistoryRepository = studentClassHistoryRepository;
        _studentRepository = studentRepository;
        _classRepository = classRepository;
    }

    public virtual async Task<PagedResultDto<StudentClassHistoryDto>> GetListAsync(GetStudentClassHistoriesInput input)
    {
        // The count omits sorting and paging, so TotalCount is the number of filtered matches, not
        // the page size.
        var totalCount = await _studentClassHistoryRepository.GetCountAsync(input.FilterText, input.StudentId, input.ClassId, input.Reason, input.ChangedTimeMin, input.ChangedTimeMax, input.ChangeType);
        var items = await _studentClassHistoryRepository.GetListAsync(input.FilterText, input.StudentId, input.ClassId, input.Reason, input.ChangedTimeMin, input.ChangedTimeMax, input.ChangeType, input.Sorting, input.MaxResultCount, input.SkipCount);

        var dtos = ObjectMapper.Map<List<StudentClassHistory>, List<StudentClassHistoryDto>>(items);

        // Two lookups run per row, one for the student and one for the class. A missing referenced
        // record makes GetAsync throw and aborts the listing.
        foreach (var dto in dtos)
        {
            var student = await _studentRepository.GetAsync(dto.StudentId);
            dto.StudentName = student.FullName;
            var @class = await _classRepository.GetAsync(dto.ClassId);
            dto.ClassName = @class.DisplayName;
        }

        return new PagedResultDto<StudentClassHistoryDto>
        {
            TotalCount = totalCount,
            Items = dtos
        };
    }

    public virtual async Task<StudentClassHistoryDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<StudentClassHistory, StudentClassHistoryDto>(await _studentClassHistoryRepository.GetAsync(id));
    }

    [Authorize("School.StudentClassHistories.Delete")]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _studentClassHistoryRepository.DeleteAsync(id);
    }

    [Authorize("School.StudentClassHistories.Create")]
    public virtual async Task<StudentClassHistoryDto> CreateAsync(StudentClassHistoryCreateDto input)
    {

        var studentClassHistory = ObjectMapper.Map<StudentClassHistoryCreateDto, StudentClassHistory>(input);
        // The tenant is taken from the request context, so callers cannot create a record in
        // another tenant through input.
        studentClassHistory.TenantId = CurrentTenant.Id;
        // Saving immediately makes the insert happen before the DTO is mapped and returned.
        studentClassHistory = await _studentClassHistoryRepository.InsertAsync(studentClassHistory, autoSave: true);
        return ObjectMapper.Map<StudentClassHistory, StudentClassHistoryDto>(studentClassHistory);
    }

    [Authorize("School.StudentClassHistories.Edit")]
    public virtual async Task<StudentClassHistoryDto> UpdateAsync(Guid id, StudentClassHistoryUpdateDto input)
    {

        var studentClassHistory = await _studentClassHistoryRepository.GetAsync(id);
        // Unlike student-class updates, no field is preserved here: the mapping overwrites
        // whatever it covers.
        ObjectMapper.Map(input, studentClassHistory);
        studentClassHistory = await _studentClassHistoryRepository.UpdateAsync(studentClassHistory);
        return ObjectMapper.Map<StudentClassHistory, StudentClassHistoryDto>(studentClassHistory);
    }
}
