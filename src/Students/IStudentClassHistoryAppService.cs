/*
 * Application-service contract for class-change history: a paged list filtered by
 * GetStudentClassHistoriesInput, a read by id, create, update by id and delete by id. Results are
 * StudentClassHistoryDto.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zaltavan.School.Students;

public interface IStudentClassHistoryAppService : IApplicationService
{
    Task<PagedResultDto<StudentClassHistoryDto>> GetListAsync(GetStudentClassHistoriesInput input);
    Task<StudentClassHistoryDto> GetAsync(Guid id);
    Task DeleteAsync(Guid id);
    Task<StudentClassHistoryDto> CreateAsync(StudentClassHistoryCreateDto input);
    Task<StudentClassHistoryDto> UpdateAsync(Guid id, StudentClassHistoryUpdateDto input);
}
