/*
 * Application-service contract for salary records. It covers paged listing with navigation data, a
 * summary over the same filter input, reads, staff and pay structure lookups, and create, update
 * and delete.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Salaries;

public interface ISalaryAppService : IApplicationService
{
    Task<PagedResultDto<SalaryWithNavigationPropertiesDto>> GetListAsync(GetSalariesInput input);
    /// <summary>
    /// Takes the same GetSalariesInput as GetListAsync and returns SalarySummaryDto, which holds
    /// the subtotals and the per-payment-method counts.
    /// </summary>
    Task<SalarySummaryDto> GetSummaryAsync(GetSalariesInput input);
    Task<SalaryWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<SalaryDto> GetAsync(Guid id);
    Task<PagedResultDto<LookupDto<Guid>>> GetStaffLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetPayStructureLookupAsync(LookupRequestDto input);
    Task DeleteAsync(Guid id);
    Task<SalaryDto> CreateAsync(SalaryCreateDto input);
    Task<SalaryDto> UpdateAsync(Guid id, SalaryUpdateDto input);
}
