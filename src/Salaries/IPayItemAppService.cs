/*
 * Application-service contract for pay items. It covers paged listing with each item's salary and
 * pay unit, single reads, lookups for choosing a salary or a pay unit, and create, update and
 * delete.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Salaries;

public interface IPayItemAppService : IApplicationService
{
    Task<PagedResultDto<PayItemWithNavigationPropertiesDto>> GetListAsync(GetPayItemsInput input);
    /// <summary>
    /// Returns the item together with its Salary and PayUnit, while GetAsync returns the bare item.
    /// </summary>
    Task<PayItemWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<PayItemDto> GetAsync(Guid id);
    Task<PagedResultDto<LookupDto<Guid>>> GetSalaryLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetPayUnitLookupAsync(LookupRequestDto input);
    Task DeleteAsync(Guid id);
    Task<PayItemDto> CreateAsync(PayItemCreateDto input);
    Task<PayItemDto> UpdateAsync(Guid id, PayItemUpdateDto input);
}
