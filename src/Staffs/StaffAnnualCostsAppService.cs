/*
 * Manages yearly cost records for staff members: filtered paging, totals over all matches, create,
 * update, delete, and lookups for picking a staff member or a fiscal year. Create and update copy
 * the fiscal year's name, code, start date and end date onto the record from the fiscal years
 * service, so these values are stored beside the fiscal year id. SyncCostAsync rebuilds the
 * current and actual cost of one record from the staff member's pay structures that fall inside
 * its fiscal year. Reads need the base permission, while create, delete, and edit or sync each
 * need their own.
 */
using Volo.Abp.Content;
using Microsoft.AspNetCore.Authorization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Zaltavan.School.Permissions;
using Zaltavan.School.Staffs;
using Zaltavan.School.Shared;
using Zaltavan.School;
using System.IO;
using Volo.Abp.Domain.Repositories;
using Zaltavan.FM.FiscalYears;

using Volo.Abp;
using Volo.Abp.Application.Services;
using Volo.Abp.Identity;
using Volo.Abp.ObjectMapping;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Users;
using Volo.Abp.Data;
using Volo.Abp.BlobStoring;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Staffs;

[RemoteService(IsEnabled = false)]
[Authorize(SchoolPermissions.StaffAnnualCosts.Default)]
public class StaffAnnualCostsAppService : ApplicationService, IStaffAnnualCostsAppService
{
    private readonly IStaffAnnualCostRepository _staffAnnualCostRepository;
    private readonly IStaffPayStructureRepository _staffPayStructureRepository;
    private readonly IRepository<Staff, Guid> _staffRepository;
    /// <summary>
    /// Fiscal year data is read through another application service rather than through a
    /// repository.
    /// </summary>
    private readonly IFiscalYearsAppService _fiscalYearsAppService;

    public StaffAnnualCostsAppService(IStaffAnnualCostRepository staffAnnualCostRepository, IStaffPayStructureRepository staffPayStructureRepository, IRepository<Staff, Guid> staffRepository, IFiscalYearsAppService fiscalYearsAppService)
    {
        _staffAnnualCostRepository = staffAnnualCostRepository;
        _staffRepository = staffRepository;
        _fiscalYearsAppService = fiscalYearsAppService;
        _staffPayStructureRepository = staffPayStructureRepository;
    }

    public virtual async Task<PagedResultDto<StaffAnnualCostWithNavigationPropertiesDto>> GetListAsync(GetStaffAnnualCostsInput input)
    {
        // Count and page share the same filters, so TotalCount covers every matching record while
        // Items is one page.
        var totalCount = await _staffAnnualCostRepository.GetCountAsync(input.FilterText, input.FiscalYearId, input.FiscalYearName, input.FiscalYearCode, input.EstimatedCostMin, input.EstimatedCostMax, input.ActualCostMin, input.ActualCostMax, input.CurrentCostMin, input.CurrentCostMax, input.CalendarYearMin, input.CalendarYearMax, input.StartDateMin, input.StartDateMax, input.EndDateMin, input.EndDateMax, input.StaffId);
        var items = await _staffAnnualCostRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.FiscalYearId, input.FiscalYearName, input.FiscalYearCode, input.EstimatedCostMin, input.EstimatedCostMax, input.ActualCostMin, input.ActualCostMax, input.CurrentCostMin, input.CurrentCostMax, input.CalendarYearMin, input.CalendarYearMax, input.StartDateMin, input.StartDateMax, input.EndDateMin, input.EndDateMax, input.StaffId, input.Sorting, input.MaxResultCount, input.SkipCount);

        return new PagedResultDto<StaffAnnualCostWithNavigationPropertiesDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<StaffAnnualCostWithNavigationProperties>, List<StaffAnnualCostWithNavigationPropertiesDto>>(items)
        };
    }

    /// <summary>
    /// Sums the three cost columns over all records that match the same filters as GetListAsync.
    /// For two matches with estimated costs 100 and 250, EstimatedCostSubTotal is 350.
    /// </summary>
    public virtual async Task<StaffAnnualCostSummaryDto> GetSummaryAsync(GetStaffAnnualCostsInput input)
    {
        // Lifts the page size and the skip so the totals cover every matching record.
        input.MaxResultCount = int.MaxValue;
        // These values are written into the caller's input object, which keeps them after the
        // call.
        input.SkipCount = 0;

        var items = await _staffAnnualCostRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.FiscalYearId, input.FiscalYearName, input.FiscalYearCode, input.EstimatedCostMin, input.EstimatedCostMax, input.ActualCostMin, input.ActualCostMax, input.CurrentCostMin, input.CurrentCostMax, input.CalendarYearMin, input.CalendarYearMax, input.StartDateMin, input.StartDateMax, input.EndDateMin, input.EndDateMax, input.StaffId, input.Sorting, input.MaxResultCount, input.SkipCount);
        var totalItems = ObjectMapper.Map<List<StaffAnnualCostWithNavigationProperties>, List<StaffAnnualCostWithNavigationPropertiesDto>>(items);

        // With no matching records, all three subtotals stay zero.
        decimal totalEstimatedCost = 0;
        decimal totalCurrentCost = 0;
        decimal totalActualCost = 0;
        foreach (var item in totalItems)
        {
            totalEstimatedCost += item.StaffAnnualCost.EstimatedCost;
            totalCurrentCost += item.StaffAnnualCost.CurrentCost;
            totalActualCost += item.StaffAnnualCost.ActualCost;
        }

        return new StaffAnnualCostSummaryDto
        {
            EstimatedCostSubTotal = totalEstimatedCost,
            CurrentCostSubTotal = totalCurrentCost,
            ActualCostSubTotal = totalActualCost,
        };
    }

    public virtual async Task<StaffAnnualCostWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return ObjectMapper.Map<StaffAnnualCostWithNavigationProperties, StaffAnnualCostWithNavigationPropertiesDto>
            (await _staffAnnualCostRepository.GetWithNavigationPropertiesAsync(id));
    }

    public virtual async Task<StaffAnnualCostDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<StaffAnnualCost, StaffAnnualCostDto>(await _staffAnnualCostRepository.GetAsync(id));
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetStaffLookupAsync(LookupRequestDto input)
    {
        // Only staff whose DepartureDate is null appear, and the filter text is matched against
        // full name, name or surname. A blank filter skips only the name match, not the departure
        // check.
        var query = (await _staffRepository.GetQueryableAsync())
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                x => x.FullName != null && x.FullName.Contains(input.Filter)
                || x.Name != null && x.Name.Contains(input.Filter)
                || x.Surname != null && x.Surname.Contains(input.Filter)
            ).Where(x => x.DepartureDate == null);

        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Staff>();
        // Counted on the filtered query without the paging, so TotalCount is the number of
        // matching staff, not the page size.
        var totalCount = query.Count();

        return new PagedResultDto<LookupDto<Guid>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<Staff>, List<LookupDto<Guid>>>(lookupData)
        };
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetFiscalYearLookupAsync(LookupRequestDto input)
    {
        // Paging is passed through: page size and SkipCount from the request.
        var fiscalYears = await _fiscalYearsAppService.GetListAsync(new GetFiscalYearsInput { MaxResultCount = input.MaxResultCount, SkipCount = input.SkipCount, FilterText = input.Filter });
        // Turns the returned page into a List<FiscalYearDto> so the list-to-list mapping below can
        // be used.
        var lookupData = await fiscalYears.Items.ToDynamicListAsync<FiscalYearDto>();
        // TotalCount comes from the fiscal years service, so it counts all fiscal years matching
        // the filter, not just this page.
        var totalCount = fiscalYears.TotalCount;

        return new PagedResultDto<LookupDto<Guid>>()
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<FiscalYearDto>, List<LookupDto<Guid>>>(lookupData)
        };
    }

    [Authorize(SchoolPermissions.StaffAnnualCosts.Delete)]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _staffAnnualCostRepository.DeleteAsync(id);
    }

    [Authorize(SchoolPermissions.StaffAnnualCosts.Create)]
    public virtual async Task<StaffAnnualCostDto> CreateAsync(StaffAnnualCostCreateDto input)
    {
        // A default Guid means no staff member was chosen, and the request is rejected before
        // anything is mapped or stored.
        if (input.StaffId == default)
        {
            throw new UserFriendlyException(L["The {0} field is required.", L["Staff"]]);
        }
        var staffAnnualCost = ObjectMapper.Map<StaffAnnualCostCreateDto, StaffAnnualCost>(input);
        staffAnnualCost.TenantId = CurrentTenant.Id;

        // A fiscal year is looked up only when one is chosen. Without one, the name, code and
        // dates are whatever the mapping from the create DTO sets.
        if (input.FiscalYearId != default)
        {
            var fiscalYearInfo = await _fiscalYearsAppService.GetAsync(input.FiscalYearId);
            staffAnnualCost.FiscalYearName = fiscalYearInfo.Name;
            staffAnnualCost.FiscalYearCode = fiscalYearInfo.Code;
            staffAnnualCost.StartDate = fiscalYearInfo.StartDate;
            staffAnnualCost.EndDate = fiscalYearInfo.EndDate;
        }

        // autoSave: true saves the insert at once, so the returned DTO reflects the stored row.
        staffAnnualCost = await _staffAnnualCostRepository.InsertAsync(staffAnnualCost, autoSave: true);
        return ObjectMapper.Map<StaffAnnualCost, StaffAnnualCostDto>(staffAnnualCost);
    }

    [Authorize(SchoolPermissions.StaffAnnualCosts.Edit)]
    public virtual async Task<StaffAnnualCostDto> UpdateAsync(Guid id, StaffAnnualCostUpdateDto input)
    {
        if (input.StaffId == default)
        {
            throw new UserFriendlyException(L["The {0} field is required.", L["Staff"]]);
        }

        var staffAnnualCost = await _staffAnnualCostRepository.GetAsync(id);

        // Looked up before mapping so the copied name, code and dates follow the fiscal year sent
        // in the update.
        var fiscalYearInfo = await _fiscalYearsAppService.GetAsync(input.FiscalYearId);

        ObjectMapper.Map(input, staffAnnualCost);
        // Name and code are taken from the fiscal year even when the lookup result is null, which
        // clears them. The dates fall back to the values the entity holds after mapping.
        staffAnnualCost.FiscalYearName = fiscalYearInfo?.Name;
        staffAnnualCost.FiscalYearCode = fiscalYearInfo?.Code;
        staffAnnualCost.StartDate = fiscalYearInfo?.StartDate ?? staffAnnualCost.StartDate;
        staffAnnualCost.EndDate = fiscalYearInfo?.EndDate ?? staffAnnualCost.EndDate;
        staffAnnualCost = await _staffAnnualCostRepository.UpdateAsync(staffAnnualCost, autoSave: true);

        return ObjectMapper.Map<StaffAnnualCost, StaffAnnualCostDto>(staffAnnualCost);
    }

    [Authorize(SchoolPermissions.StaffAnnualCosts.Edit)]
    public virtual async Task<SyncCostResultDto> SyncCostAsync(Guid id)
    {
        var result = new SyncCostResultDto();

        //查询
        var staffAnnualCost = await _staffAnnualCostRepository.GetAsync(id);
        var fiscalYear = await _fiscalYearsAppService.GetAsync(staffAnnualCost.FiscalYearId);
        if (staffAnnualCost != null)
        {
            // Selects the same staff member's pay structures whose whole period lies within the
            // fiscal year. A pay structure running 1 December to 31 January, checked against a 1
            // January to 31 December fiscal year, fails the EndDate test and is left out.
            var queryable = (await _staffPayStructureRepository.GetQueryableAsync())
            .Where(x => x.StaffId == staffAnnualCost.StaffId
                && x.BeginDate >= fiscalYear.StartDate
                && x.EndDate <= fiscalYear.EndDate);
            var list = await AsyncExecuter.ToListAsync(queryable);

            // With no matching pay structures, the record is not touched and the returned result
            // keeps its unset values.
            if (list.Count > 0)
            {
                // Both costs are replaced by the sums, not added to, so repeated syncs give the
                // same totals. EstimatedCost is left as it is.
                staffAnnualCost.CurrentCost = list.Sum(x => x.CurrentCost);
                staffAnnualCost.ActualCost = list.Sum(x => x.ActualCost);

                //更新年度
                await _staffAnnualCostRepository.UpdateAsync(staffAnnualCost, autoSave: true);
                result.CurrentCost = staffAnnualCost.CurrentCost;
                result.ActualCost = staffAnnualCost.ActualCost;
                // The sync time is taken from the server's local clock through DateTime.Now.
                result.LatestedSyncTime = DateTime.Now;
            }
        }


        return result;
    }
}
