/*
 * Application-service contract for student class enrolments: a paged list filtered by
 * GetStudentClassesInput, a read by id, create, update by id and delete by id. Each call that
 * returns data gives a StudentClassDto.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zaltavan.School.Students;

public interface IStudentClassAppService : IApplicationService
{
    Task<PagedResultDto<StudentClassDto>> GetListAsync(GetStudentClassesInput input);
    Task<StudentClassDto> GetAsync(Guid id);
    Task DeleteAsync(Guid id);
    Task<StudentClassDto> CreateAsync(StudentClassCreateDto input);
    Task<StudentClassDto> UpdateAsync(Guid id, StudentClassUpdateDto input);
}
