/*
 * Handles create, read, update and delete plus filtered paging for student-class records. The
 * class-level policy applies to every method, and the write methods each require a stricter
 * permission. List requests run a count and a page query with the same filters, map the entities,
 * then fill in student and class names record by record. Create stamps the current tenant, and
 * update keeps the stored IsActive value.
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
[Authorize("School.StudentClasses")]
public class StudentClassAppService : ApplicationService, IStudentClassAppService
{
    private readonly IStudentClassRepository _studentClassRepository;
    private readonly IStudentRepository _studentRepository;
    private readonly IClassRepository _classRepository;

    public StudentClassAppService(IStudentClassRepository studentClassRepository, IStudentRepository studentRepository, IClassRepository classRepository)
    {
        _studentClassRepository = studentClassRepository;
        _studentRepository = studentRepository;
        _classRepository = classRepository;
    }

    public virtual async Task<PagedResultDto<StudentClassDto>> GetListAsync(GetStudentClassesInput input)
    {
        // The count takes the same filters but no sorting or paging, so TotalCount is the filtered
        // total: 45 matches with MaxResultCount 10 return 10 items and TotalCount 45.
        var totalCount = await _studentClassRepository.GetCountAsync(input.FilterText, input.StudentId, input.ClassId, input.IsMajor, input.CheckInDateMin, input.CheckInDateMax, input.CheckInReason, input.CheckOutDateMin, input.CheckOutDateMax, input.CheckOutReason, input.Description, input.IsActive, input.DisplayOrderMin, input.DisplayOrderMax);
        var items = await _studentClassRepository.GetListAsync(input.FilterText, input.StudentId, input.ClassId, input.IsMajor, input.CheckInDateMin, input.CheckInDateMax, input.CheckInReason, input.CheckOutDateMin, input.CheckOutDateMax, input.CheckOutReason, input.Description, input.IsActive, input.DisplayOrderMin, input.DisplayOrderMax, input.Sorting, input.MaxResultCount, input.SkipCount);

        var dtos = ObjectMapper.Map<List<StudentClass>, List<StudentClassDto>>(items);

        // Each row costs two extra lookups, so a page of 10 issues 20 more queries. GetAsync
        // throws if a referenced student or class is missing, which fails the whole page.
        foreach (var dto in dtos)
        {
            var student = await _studentRepository.GetAsync(dto.StudentId);
            dto.StudentName = student.FullName;
            var @class = await _classRepository.GetAsync(dto.ClassId);
            dto.ClassName = @class.DisplayName;
        }

        return new PagedResultDto<StudentClassDto>
        {
            TotalCount = totalCount,
            Items = dtos
        };
    }

    public virtual async Task<StudentClassDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<StudentClass, StudentClassDto>(await _studentClassRepository.GetAsync(id));
    }

    [Authorize("School.StudentClasses.Delete")]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _studentClassRepository.DeleteAsync(id);
    }

    [Authorize("School.StudentClasses.Create")]
    public virtual async Task<StudentClassDto> CreateAsync(StudentClassCreateDto input)
    {

        var studentClass = ObjectMapper.Map<StudentClassCreateDto, StudentClass>(input);
        // The tenant comes from the ambient context, not from input, so a host user with no tenant
        // creates a host-level record.
        studentClass.TenantId = CurrentTenant.Id;
        // autoSave flushes the insert at once, so the returned DTO reflects the saved entity.
        studentClass = await _studentClassRepository.InsertAsync(studentClass, autoSave: true);
        return ObjectMapper.Map<StudentClass, StudentClassDto>(studentClass);
    }

    [Authorize("School.StudentClasses.Edit")]
    public virtual async Task<StudentClassDto> UpdateAsync(Guid id, StudentClassUpdateDto input)
    {

        var studentClass = await _studentClassRepository.GetAsync(id);
        // IsActive is captured before mapping and restored after it, so an update can never change
        // it, whatever the input carries.
        var isActive = studentClass.IsActive;
        ObjectMapper.Map(input, studentClass);
        studentClass.IsActive = isActive;
        studentClass = await _studentClassRepository.UpdateAsync(studentClass);
        return ObjectMapper.Map<StudentClass, StudentClassDto>(studentClass);
    }
}
