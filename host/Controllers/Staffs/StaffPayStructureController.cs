/*
 * Forwards staff pay structure requests under api/app/staff-pay-structures to
 * IStaffPayStructuresAppService. Beyond CRUD and two lookups it exposes a filtered summary and
 * three annual pay plan actions. Create and update of the plan share one path and differ only by
 * verb, and an estimate returns a decimal from the service. Each action adds no logic and returns
 * the service's task.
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
[ControllerName("StaffPayStructure")]
[Route("api/app/staff-pay-structures")]
public class StaffPayStructureController : AbpController, IStaffPayStructuresAppService
{
    protected IStaffPayStructuresAppService _staffPayStructuresAppService;

    public StaffPayStructureController(IStaffPayStructuresAppService staffPayStructuresAppService)
    {
        _staffPayStructuresAppService = staffPayStructuresAppService;
    }

    [HttpGet]
    public virtual Task<PagedResultDto<StaffPayStructureWithNavigationPropertiesDto>> GetListAsync(GetStaffPayStructuresInput input)
    {
        return _staffPayStructuresAppService.GetListAsync(input);
    }

    /// <summary>
    /// Uses the same GetStaffPayStructuresInput as GetListAsync, so a page and its summary can be
    /// requested with identical query values; the literal summary segment keeps this route from
    /// matching {id}.
    /// </summary>
    [HttpGet]
    [Route("summary")]
    public virtual Task<StaffPayStructureSummaryDto> GetSummaryAsync(GetStaffPayStructuresInput input)
    {
        return _staffPayStructuresAppService.GetSummaryAsync(input);
    }

    [HttpGet]
    [Route("with-navigation-properties/{id}")]
    public virtual Task<StaffPayStructureWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return _staffPayStructuresAppService.GetWithNavigationPropertiesAsync(id);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<StaffPayStructureDto> GetAsync(Guid id)
    {
        return _staffPayStructuresAppService.GetAsync(id);
    }

    [HttpGet]
    [Route("staff-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetStaffLookupAsync(LookupRequestDto input)
    {
        return _staffPayStructuresAppService.GetStaffLookupAsync(input);
    }

    /// <summary>
    /// pay-structure-lookup and staff-lookup both page LookupDto&lt;Guid&gt; items from a
    /// LookupRequestDto; the service chooses which records and text are returned.
    /// </summary>
    [HttpGet]
    [Route("pay-structure-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetPayStructureLookupAsync(LookupRequestDto input)
    {
        return _staffPayStructuresAppService.GetPayStructureLookupAsync(input);
    }

    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _staffPayStructuresAppService.DeleteAsync(id);
    }

    [HttpPost]
    public virtual Task<StaffPayStructureDto> CreateAsync(StaffPayStructureCreateDto input)
    {
        return _staffPayStructuresAppService.CreateAsync(input);
    }

    [HttpPut]
    [Route("{id}")]
    public virtual Task<StaffPayStructureDto> UpdateAsync(Guid id, StaffPayStructureUpdateDto input)
    {
        return _staffPayStructuresAppService.UpdateAsync(id, input);
    }

    /// <summary>
    /// This POST and the PUT below share the annual-pay-plan path, so the HTTP verb alone picks
    /// create or update; both return a string and neither carries an id in the route.
    /// </summary>
    [HttpPost]
    [Route("annual-pay-plan")]
    public virtual Task<string> CreateAnnualPayPlanAsync(StaffAnnualPayPlanCreateDto input)
    {
        return _staffPayStructuresAppService.CreateAnnualPayPlanAsync(input);
    }

    [HttpPut]
    [Route("annual-pay-plan")]
    public virtual Task<string> UpdateAnnualPayPlanAsync(StaffAnnualPayPlanUpdateDto input)
    {
        return _staffPayStructuresAppService.UpdateAnnualPayPlanAsync(input);
    }

    /// <summary>
    /// A GET that takes the creation DTO, so its fields arrive as query values; the result is the
    /// decimal the service computes from them.
    /// </summary>
    [HttpGet]
    [Route("estimated-annual-pay-amount")]
    public virtual Task<decimal> GetEstimatedAnnualPayAmountAsync(StaffAnnualPayPlanCreateDto input)
    {
        return _staffPayStructuresAppService.GetEstimatedAnnualPayAmountAsync(input);
    }
}
