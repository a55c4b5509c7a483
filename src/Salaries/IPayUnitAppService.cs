/*
 * Application-service contract for pay units: paged listing with each unit's category, reads, a
 * category lookup, and create, update and delete.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Salaries;

public interface IPayUnitAppService : IApplicationService
{
    Task<PagedResultDto<PayUnitWithNavigationPropertiesDto>> GetListAsync(GetPayUnitsInput input);
    Task<PayUnitWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<PayUnitDto> GetAsync(Guid id);
    /// <summary>
    /// Keys are Guid? here, unlike the other lookups, which matches PayUnit.PayUnitCategoryId being
    /// nullable.
    /// </summary>
    Task<PagedResultDto<LookupDto<Guid?>>> GetPayUnitCategoryLookupAsync(LookupRequestDto input);
    Task DeleteAsync(Guid id);
    Task<PayUnitDto> CreateAsync(PayUnitCreateDto input);
    Task<PayUnitDto> UpdateAsync(Guid id, PayUnitUpdateDto input);
}
