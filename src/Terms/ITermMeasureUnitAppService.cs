/*
 * Application contract for term measure units: a paged list filtered by GetTermMeasureUnitsInput,
 * a read by id, create and update that return the stored DTO, and delete.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zaltavan.School.Terms;

public interface ITermMeasureUnitAppService : IApplicationService
{
    Task<PagedResultDto<TermMeasureUnitDto>> GetListAsync(GetTermMeasureUnitsInput input);
    Task<TermMeasureUnitDto> GetAsync(Guid id);
    Task DeleteAsync(Guid id);
    Task<TermMeasureUnitDto> CreateAsync(TermMeasureUnitCreateDto input);
    Task<TermMeasureUnitDto> UpdateAsync(Guid id, TermMeasureUnitUpdateDto input);
}
