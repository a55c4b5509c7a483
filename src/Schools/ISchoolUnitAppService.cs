/*
 * Defines list, get, create, update and single delete for school units. Unlike the grade service,
 * it has no bulk delete.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zaltavan.School.Schools;

public interface ISchoolUnitAppService : IApplicationService
{
    Task<PagedResultDto<SchoolUnitDto>> GetListAsync(GetSchoolUnitsInput input);
    Task<SchoolUnitDto> GetAsync(Guid id);
    Task DeleteAsync(Guid id);
    Task<SchoolUnitDto> CreateAsync(SchoolUnitCreateDto input);
    Task<SchoolUnitDto> UpdateAsync(Guid id, SchoolUnitUpdateDto input);
}
