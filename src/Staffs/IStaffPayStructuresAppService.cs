/*
 * Application service contract for staff pay structures. Besides listing, subtotals, single reads,
 * create, update, delete and lookups, it offers operations that work on a whole annual pay plan
 * for one staff member and fiscal year.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Staffs;

public interface IStaffPayStructuresAppService : IApplicationService
{
    Task<PagedResultDto<StaffPayStructureWithNavigationPropertiesDto>> GetListAsync(GetStaffPayStructuresInput input);
    Task<StaffPayStructureSummaryDto> GetSummaryAsync(GetStaffPayStructuresInput input);
    Task<StaffPayStructureWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<StaffPayStructureDto> GetAsync(Guid id);
    Task<PagedResultDto<LookupDto<Guid>>> GetStaffLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<LookupDto<Guid>>> GetPayStructureLookupAsync(LookupRequestDto input);
    Task DeleteAsync(Guid id);
    Task<StaffPayStructureDto> CreateAsync(StaffPayStructureCreateDto input);
    Task<StaffPayStructureDto> UpdateAsync(Guid id, StaffPayStructureUpdateDto input);
    /// <summary>
    /// Creation takes a staff, fiscal year and pay structure. Update takes only staff and fiscal
    /// year. Both return a string.
    /// </summary>
    Task<string> CreateAnnualPayPlanAsync(StaffAnnualPayPlanCreateDto input);
    Task<string> UpdateAnnualPayPlanAsync(StaffAnnualPayPlanUpdateDto input);
    /// <summary>
    /// Takes the same input as the plan creation and returns a decimal amount without creating
    /// anything.
    /// </summary>
    Task<decimal> GetEstimatedAnnualPayAmountAsync(StaffAnnualPayPlanCreateDto input);
}
