/*
 * CRUD contract for grades, plus GetOnGoingGradeAsync, which takes an explicit nullable tenant id
 * with the same signature as IGradeManager.GetCurrentGradeAsync.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zaltavan.School.Grades
{
    public interface IGradeAppService : IApplicationService
    {
        Task<PagedResultDto<GradeDto>> GetListAsync(GetGradesInput input);
        Task<GradeDto> GetAsync(Guid id);
        Task<GradeDto> GetOnGoingGradeAsync(Guid? tenantId);
        Task DeleteAsync(Guid id);
        Task<GradeDto> CreateAsync(GradeCreateDto input);
        Task<GradeDto> UpdateAsync(Guid id, GradeUpdateDto input);
    }
}
