/*
 * Routes pay structure requests under api/app/pay-structures to IPayStructureAppService, covering
 * CRUD plus copying an existing structure. Every action returns the service task unchanged.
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
[ControllerName("PayStructure")]
[Route("api/app/pay-structures")]
public class PayStructureController : AbpController, IPayStructureAppService
{
    protected IPayStructureAppService _payStructureAppService;

    public PayStructureController(IPayStructureAppService payStructureAppService)
    {
        _payStructureAppService = payStructureAppService;
    }

    /// <summary>
    /// GetPayStructuresInput is read from the query string, and no navigation data is included.
    /// </summary>
    [HttpGet]
    public virtual Task<PagedResultDto<PayStructureDto>> GetListAsync(GetPayStructuresInput input)
    {
        return _payStructureAppService.GetListAsync(input);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<PayStructureDto> GetAsync(Guid id)
    {
        return _payStructureAppService.GetAsync(id);
    }

    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _payStructureAppService.DeleteAsync(id);
    }

    [HttpPost]
    public virtual Task<PayStructureDto> CreateAsync(PayStructureCreateDto input)
    {
        return _payStructureAppService.CreateAsync(input);
    }

    [HttpPut]
    [Route("{id}")]
    public virtual Task<PayStructureDto> UpdateAsync(Guid id, PayStructureUpdateDto input)
    {
        return _payStructureAppService.UpdateAsync(id, input);
    }

    /// <summary>
    /// POST copy/{id} stays distinct from the bare POST used by CreateAsync. It returns a plain
    /// Task, so a caller that needs the new structure must list or query for it afterwards.
    /// </summary>
    [HttpPost]
    [Route("copy/{id}")]
    public virtual Task CopyAsync(Guid id)
    {
        return _payStructureAppService.CopyAsync(id);
    }
}
