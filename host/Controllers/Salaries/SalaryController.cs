/*
 * Exposes salaries under api/app/salaries through ISalarySalaryAppService's counterpart
 * ISalaryAppService. The actions cover paged listing, a summary over the same filter, reads with
 * and without navigation data, lookups for staff and pay structures, and create, update and
 * delete. Each action forwards once and returns the service task unchanged, and the only state is
 * the injected service.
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
[ControllerName("Salary")]
[Route("api/app/salaries")]
public class SalaryController : AbpController, ISalaryAppService
{
    protected ISalaryAppService _salaryAppService;

    public SalaryController(ISalaryAppService salaryAppService)
    {
        _salaryAppService = salaryAppService;
    }

    /// <summary>
    /// Rows carry navigation data, and GetSalariesInput binds from the query string.
    /// </summary>
    [HttpGet]
    public virtual Task<PagedResultDto<SalaryWithNavigationPropertiesDto>> GetListAsync(GetSalariesInput input)
    {
        return _salaryAppService.GetListAsync(input);
    }

    /// <summary>
    /// The summary binds the same GetSalariesInput as GetListAsync, so one query string can produce
    /// both the page and its totals. The literal path outranks {id}.
    /// </summary>
    [HttpGet]
    [Route("summary")]
    public virtual Task<SalarySummaryDto> GetSummaryAsync(GetSalariesInput input)
    {
        return _salaryAppService.GetSummaryAsync(input);
    }

    [HttpGet]
    [Route("with-navigation-properties/{id}")]
    public virtual Task<SalaryWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return _salaryAppService.GetWithNavigationPropertiesAsync(id);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<SalaryDto> GetAsync(Guid id)
    {
        return _salaryAppService.GetAsync(id);
    }

    /// <summary>
    /// The staff and pay-structure lookups both take LookupRequestDto and return Guid-keyed pairs.
    /// </summary>
    [HttpGet]
    [Route("staff-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetStaffLookupAsync(LookupRequestDto input)
    {
        return _salaryAppService.GetStaffLookupAsync(input);
    }

    [HttpGet]
    [Route("pay-structure-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid>>> GetPayStructureLookupAsync(LookupRequestDto input)
    {
        return _salaryAppService.GetPayStructureLookupAsync(input);
    }

    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _salaryAppService.DeleteAsync(id);
    }

    [HttpPost]
    public virtual Task<SalaryDto> CreateAsync(SalaryCreateDto input)
    {
        return _salaryAppService.CreateAsync(input);
    }

    /// <summary>
    /// The route id picks the salary, and the DTO carries the new values.
    /// </summary>
    [HttpPut]
    [Route("{id}")]
    public virtual Task<SalaryDto> UpdateAsync(Guid id, SalaryUpdateDto input)
    {
        return _salaryAppService.UpdateAsync(id, input);
    }
}
