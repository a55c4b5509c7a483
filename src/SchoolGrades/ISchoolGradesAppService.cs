/*
 * Defines the school-grade operations that clients call. DeleteByIdsAsync removes a given list of
 * ids, while DeleteAllAsync takes the same input type as GetListAsync to select what it removes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zaltavan.School.SchoolGrades;

public interface ISchoolGradesAppService : IApplicationService
{
    Task<PagedResultDto<SchoolGradeDto>> GetListAsync(GetSchoolGradesInput input);
    Task<SchoolGradeDto> GetAsync(Guid id);
    Task DeleteAsync(Guid id);
    Task<SchoolGradeDto> CreateAsync(SchoolGradeCreateDto input);
    Task<SchoolGradeDto> UpdateAsync(Guid id, SchoolGradeUpdateDto input);
    Task DeleteByIdsAsync(List<Guid> schoolgradeIds);
    Task DeleteAllAsync(GetSchoolGradesInput input);
}
