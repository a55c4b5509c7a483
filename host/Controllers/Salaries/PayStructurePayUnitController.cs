/*
 * Exposes pay-structure/pay-unit records under api/app/pay-structure-pay-units via
 * IPayStructurePayUnitsAppService. The actions cover paged listing, reads with and without
 * navigation data, lookups for pay units and pay structures, and create, update and delete. No
 * state exists beyond the injected service, and each action's result is exactly what the service
 * returns.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Salaries;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Controllers.Salaries;

[RemoteService]
[Area("app")]
[ControllerName("PayStructurePayUnit")]
[Route("api/app/pay-structure-pay-units")]
public class PayStructurePayUnitController : AbpController, IPayStructurePayUnitsAppService
{
    /// <summary>
    /// Unlike the controller's own name, the interface name here is plural, and every action goes
    /// through this reference.
    /// </summary>
    protected IPayStructurePayUnitsAppService _payStructurePayUnitsAppService;

    public PayStructurePayUnitController(IPayStructurePayUnitsAppService payStructurePayUnitsAppService)
    {
        _payStructurePayUnitsAppService = payStructurePayUnitsAppService;
    }

    /// <summary>
    /// Each row of the page carries the linked pay unit and pay structure data returned by the
    /// service.
    /// </summary>
    [HttpGet]
    public virtual Task<PagedResultDto<PayStructurePayUnitWithNavigationPropertiesDto>> GetListAsync(GetPayStructurePayUnitsInput input)
    {
        return _payStructurePayUnitsAppService.GetListAsync(input);
    }

    [HttpGet]
    [Route("with-navigation-properties/{id}")]
    public virtual Task<PayStructurePayUnitWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return _payStructurePayUnitsAppService.GetWithNavigationPropertiesAsync(id);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<PayStructurePayUnitDto> GetAsync(Guid id)
    {
        return _payStructurePayUnitsAppService.GetAsync(id);
    }

    /// <summary>
    /// Both lookups take LookupRequestDto and return LookupDto&lt;Guid&gt;. Their literal segments
    /// outrank the {id} route of GetAsync.
    /// </summary>
    [HttpGet]
    [Route("pay-unit-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetPayUnitLookupAsync(LookupRequestDto input)
    {
        return _payStructurePayUnitsAppService.GetPayUnitLookupAsync(input);
    }

    [HttpGet]
    [Route("pay-structure-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetPayStructureLookupAsync(LookupRequestDto input)
    {
        return _payStructurePayUnitsAppService.GetPayStructureLookupAsync(input);
    }

    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _payStructurePayUnitsAppService.DeleteAsync(id);
    }

    [HttpPost]
    public virtual Task<PayStructurePayUnitDto> CreateAsync(PayStructurePayUnitCreateDto input)
    {
        return _payStructurePayUnitsAppService.CreateAsync(input);
    }

    /// <summary>
    /// The id in the URL chooses the record, and the DTO supplies the changes.
    /// </summary>
    [HttpPut]
    [Route("{id}")]
    public virtual Task<PayStructurePayUnitDto> UpdateAsync(Guid id, PayStructurePayUnitUpdateDto input)
    {
        return _payStructurePayUnitsAppService.UpdateAsync(id, input);
    }
}
