/*
 * Application-service contract for pay structure lines. It covers paged listing with each line's
 * pay unit and structure, reads with or without those, lookups to pick a pay unit or a structure,
 * and create, update and delete.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Salaries;

public interface IPayStructurePayUnitsAppService : IApplicationService
{
    Task<PagedResultDto<PayStructurePayUnitWithNavigationPropertiesDto>> GetListAsync(GetPayStructurePayUnitsInput input);
    Task<PayStructurePayUnitWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<PayStructurePayUnitDto> GetAsync(Guid id);
    Task<PagedResultDto<LookupDto<Guid>>> GetPayUnitLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetPayStructureLookupAsync(LookupRequestDto input);
    Task DeleteAsync(Guid id);
    Task<PayStructurePayUnitDto> CreateAsync(PayStructurePayUnitCreateDto input);
    Task<PayStructurePayUnitDto> UpdateAsync(Guid id, PayStructurePayUnitUpdateDto input);
}
