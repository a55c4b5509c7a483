/*
 * Application service contract for staff annual costs. It offers lists, totals, single reads,
 * create, update and delete, lookups for choosing a staff member or fiscal year, and a per-row
 * cost sync.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Staffs;

public interface IStaffAnnualCostsAppService : IApplicationService
{
    Task<PagedResultDto<StaffAnnualCostWithNavigationPropertiesDto>> GetListAsync(GetStaffAnnualCostsInput input);
    /// <summary>
    /// Takes the same input as GetListAsync and returns the estimated, current and actual subtotals
    /// instead of rows.
    /// </summary>
    Task<StaffAnnualCostSummaryDto> GetSummaryAsync(GetStaffAnnualCostsInput input);
    Task<StaffAnnualCostWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<StaffAnnualCostDto> GetAsync(Guid id);
    Task<PagedResultDto<LookupDto<Guid>>> GetStaffLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetFiscalYearLookupAsync(LookupRequestDto input);
    Task DeleteAsync(Guid id);
    Task<StaffAnnualCostDto> CreateAsync(StaffAnnualCostCreateDto input);
    Task<StaffAnnualCostDto> UpdateAsync(Guid id, StaffAnnualCostUpdateDto input);
    /// <summary>
    /// Returns the current and actual cost of one annual cost row and the time of the sync.
    /// </summary>
    Task<SyncCostResultDto> SyncCostAsync(Guid id);
}
