using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Salaries;

public class SalaryManager : DomainService, ISalaryManager
{
    protected IRepository<Salary, Guid> _salaryRepository;

    public SalaryManager(IRepository<Salary, Guid> salaryRepository)
    {
        _salaryRepository = salaryRepository;
    }

    // "SA" + yyyyMMdd + a 4-digit counter of the day; deleted salaries keep their numbers, since the ledger matches on them.
    public virtual async Task<string> GetNewSerialNumber(Guid? tenantId)
    {
        return await SerialNumberHelper.GetNextAsync((await _salaryRepository.GetQueryableAsync()).IgnoreQueryFilters()
            .Where(x => x.TenantId == tenantId).Select(x => x.SerialNumber), "SA" + Clock.Now.ToString("yyyyMMdd"));
    }
}
