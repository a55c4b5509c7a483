/*
 * Passes create, read, update, delete and paged list requests for pay unit categories under
 * api/app/pay-unit-categories straight to IPayUnitCategoryAppService.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Salaries;

namespace Zaltavan.School.Controllers.Salaries;

[RemoteService]
[Area("app")]
[ControllerName("PayUnitCategory")]
[Route("api/app/pay-unit-categories")]
public class PayUnitCategoryController : AbpController, IPayUnitCategoryAppService
{
    protected IPayUnitCategoryAppService _payUnitCategoryAppService;

    public PayUnitCategoryController(IPayUnitCategoryAppService payUnitCategoryAppService)
    {
        _payUnitCategoryAppService = payUnitCategoryAppService;
    }

    /// <summary>
    /// GetPayUnitCategoriesInput is bound from the query string, and plain DTOs are returned
    /// without navigation data.
    /// </summary>
    [HttpGet]
    public virtual Task<PagedResultDto<PayUnitCategoryDto>> GetListAsync(GetPayUnitCategoriesInput input)
    {
        return _payUnitCategoryAppService.GetListAsync(input);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<PayUnitCategoryDto> GetAsync(Guid id)
    {
        return _payUnitCategoryAppService.GetAsync(id);
    }

    [HttpPost]
    public virtual Task<PayUnitCategoryDto> CreateAsync(PayUnitCategoryCreateDto input)
    {
        return _payUnitCategoryAppService.CreateAsync(input);
    }

    /// <summary>
    /// The record is addressed by the route id, not by a field of the update DTO.
    /// </summary>
    [HttpPut]
    [Route("{id}")]
    public virtual Task<PayUnitCategoryDto> UpdateAsync(Guid id, PayUnitCategoryUpdateDto input)
    {
        return _payUnitCategoryAppService.UpdateAsync(id, input);
    }

    /// <summary>
    /// A plain Task comes back, so no body is returned.
    /// </summary>
    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _payUnitCategoryAppService.DeleteAsync(id);
    }
}
