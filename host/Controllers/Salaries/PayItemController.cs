/*
 * Forwards pay item requests under api/app/pay-items to IPayItemAppService. The actions cover
 * paged listing, reads with and without navigation data, lookups of salaries and pay units, and
 * create, update and delete. Each action makes one call and returns its task unchanged.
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
[ControllerName("PayItem")]
[Route("api/app/pay-items")]
public class PayItemController : AbpController, IPayItemAppService
{
    protected IPayItemAppService _payItemAppService;

    public PayItemController(IPayItemAppService payItemAppService)
    {
        _payItemAppService = payItemAppService;
    }

    /// <summary>
    /// Rows come back with navigation data, and GetPayItemsInput binds from the query string.
    /// </summary>
    [HttpGet]
    public virtual Task<PagedResultDto<PayItemWithNavigationPropertiesDto>> GetListAsync(GetPayItemsInput input)
    {
        return _payItemAppService.GetListAsync(input);
    }

    [HttpGet]
    [Route("with-navigation-properties/{id}")]
    public virtual Task<PayItemWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return _payItemAppService.GetWithNavigationPropertiesAsync(id);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<PayItemDto> GetAsync(Guid id)
    {
        return _payItemAppService.GetAsync(id);
    }

    /// <summary>
    /// The salary and pay-unit lookups both take LookupRequestDto and return Guid-keyed pairs.
    /// Their literal paths outrank {id}.
    /// </summary>
    [HttpGet]
    [Route("salary-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetSalaryLookupAsync(LookupRequestDto input)
    {
        return _payItemAppService.GetSalaryLookupAsync(input);
    }

    [HttpGet]
    [Route("pay-unit-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetPayUnitLookupAsync(LookupRequestDto input)
    {
        return _payItemAppService.GetPayUnitLookupAsync(input);
    }

    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _payItemAppService.DeleteAsync(id);
    }

    [HttpPost]
    public virtual Task<PayItemDto> CreateAsync(PayItemCreateDto input)
    {
        return _payItemAppService.CreateAsync(input);
    }

    /// <summary>
    /// The record comes from the route id, and its new values from the DTO.
    /// </summary>
    [HttpPut]
    [Route("{id}")]
    public virtual Task<PayItemDto> UpdateAsync(Guid id, PayItemUpdateDto input)
    {
        return _payItemAppService.UpdateAsync(id, input);
    }
}
