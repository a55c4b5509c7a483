/*
 * Routes pay unit requests under api/app/pay-units to IPayUnitAppService. The actions cover paged
 * listing, reads with and without navigation data, a category lookup, and create, update and
 * delete. Each action returns the service task untouched.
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
[ControllerName("PayUnit")]
[Route("api/app/pay-units")]
public class PayUnitController : AbpController, IPayUnitAppService
{
    protected IPayUnitAppService _payUnitAppService;

    public PayUnitController(IPayUnitAppService payUnitAppService)
    {
        _payUnitAppService = payUnitAppService;
    }

    /// <summary>
    /// GetPayUnitsInput comes from the query string, and each row includes its related category
    /// data.
    /// </summary>
    [HttpGet]
    public virtual Task<PagedResultDto<PayUnitWithNavigationPropertiesDto>> GetListAsync(GetPayUnitsInput input)
    {
        return _payUnitAppService.GetListAsync(input);
    }

    [HttpGet]
    [Route("with-navigation-properties/{id}")]
    public virtual Task<PayUnitWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return _payUnitAppService.GetWithNavigationPropertiesAsync(id);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<PayUnitDto> GetAsync(Guid id)
    {
        return _payUnitAppService.GetAsync(id);
    }

    /// <summary>
    /// The category lookup returns LookupDto&lt;Guid?&gt; rather than Guid. The literal path keeps
    /// it from matching {id}.
    /// </summary>
    [HttpGet]
    [Route("pay-unit-category-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid?>>> GetPayUnitCategoryLookupAsync(LookupRequestDto input)
    {
        return _payUnitAppService.GetPayUnitCategoryLookupAsync(input);
    }

    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _payUnitAppService.DeleteAsync(id);
    }

    /// <summary>
    /// Create uses the bare collection path with POST, and update addresses one unit by id with
    /// PUT.
    /// </summary>
    [HttpPost]
    public virtual Task<PayUnitDto> CreateAsync(PayUnitCreateDto input)
    {
        return _payUnitAppService.CreateAsync(input);
    }

    [HttpPut]
    [Route("{id}")]
    public virtual Task<PayUnitDto> UpdateAsync(Guid id, PayUnitUpdateDto input)
    {
        return _payUnitAppService.UpdateAsync(id, input);
    }
}
