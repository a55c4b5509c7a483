/*
 * Exposes staff annual cost records under api/app/staff-annual-costs by delegating to
 * IStaffAnnualCostsAppService. Besides CRUD it serves a filtered summary, a record with its
 * navigation properties, staff and fiscal-year lookups, and a POST that syncs a record's cost.
 * Every action returns the service's task as it is.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Shared;
using Zaltavan.School.Staffs;

namespace Zaltavan.School.Controllers.Staffs;

[RemoteService]
[Area("app")]
[ControllerName("StaffAnnualCost")]
[Route("api/app/staff-annual-costs")]
public class StaffAnnualCostController : AbpController, IStaffAnnualCostsAppService
{
    protected IStaffAnnualCostsAppService _staffAnnualCostsAppService;

    public StaffAnnualCostController(IStaffAnnualCostsAppService staffAnnualCostsAppService)
    {
        _staffAnnualCostsAppService = staffAnnualCostsAppService;
    }

    [HttpGet]
    public virtual Task<PagedResultDto<StaffAnnualCostWithNavigationPropertiesDto>> GetListAsync(GetStaffAnnualCostsInput input)
    {
        return _staffAnnualCostsAppService.GetListAsync(input);
    }

    /// <summary>
    /// Takes the same GetStaffAnnualCostsInput as the list, so one set of query values can drive
    /// both; the literal summary segment outranks {id}, so this request never reaches GetAsync.
    /// </summary>
    [HttpGet]
    [Route("summary")]
    public virtual Task<StaffAnnualCostSummaryDto> GetSummaryAsync(GetStaffAnnualCostsInput input)
    {
        return _staffAnnualCostsAppService.GetSummaryAsync(input);
    }

    [HttpGet]
    [Route("with-navigation-properties/{id}")]
    public virtual Task<StaffAnnualCostWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return _staffAnnualCostsAppService.GetWithNavigationPropertiesAsync(id);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<StaffAnnualCostDto> GetAsync(Guid id)
    {
        return _staffAnnualCostsAppService.GetAsync(id);
    }

    /// <summary>
    /// Both lookups return paged LookupDto&lt;Guid&gt; items for a LookupRequestDto bound from
    /// query values; staff-lookup and fiscal-year-lookup differ only in which service method
    /// answers.
    /// </summary>
    [HttpGet]
    [Route("staff-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetStaffLookupAsync(LookupRequestDto input)
    {
        return _staffAnnualCostsAppService.GetStaffLookupAsync(input);
    }

    [HttpGet]
    [Route("fiscal-year-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetFiscalYearLookupAsync(LookupRequestDto input)
    {
        return _staffAnnualCostsAppService.GetFiscalYearLookupAsync(input);
    }

    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _staffAnnualCostsAppService.DeleteAsync(id);
    }

    [HttpPost]
    public virtual Task<StaffAnnualCostDto> CreateAsync(StaffAnnualCostCreateDto input)
    {
        return _staffAnnualCostsAppService.CreateAsync(input);
    }

    [HttpPut]
    [Route("{id}")]
    public virtual Task<StaffAnnualCostDto> UpdateAsync(Guid id, StaffAnnualCostUpdateDto input)
    {
        return _staffAnnualCostsAppService.UpdateAsync(id, input);
    }

    /// <summary>
    /// POST with the record id in the route and no other input; the outcome comes back as a
    /// SyncCostResultDto.
    /// </summary>
    [HttpPost]
    [Route("sync-cost/{id}")]
    public virtual Task<SyncCostResultDto> SyncCostAsync(Guid id)
    {
        return _staffAnnualCostsAppService.SyncCostAsync(id);
    }
}
