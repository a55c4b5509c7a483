using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Services;

namespace Zaltavan.School.Salaries;

public class PayStructureManager : DomainService, IPayStructureManager
{
    protected IPayStructurePayUnitRepository _payStructurePayUnitRepository;

    public PayStructureManager(IPayStructurePayUnitRepository payStructurePayUnitRepository)
    {
        _payStructurePayUnitRepository = payStructurePayUnitRepository;
    }

    // The pay of a structure: its lines counted in the total, deductions left out, each at base amount times factor.
    public virtual async Task<decimal> GetTotalPayAmount(Guid? tenantId, Guid payStructureId)
    {
        return await (await _payStructurePayUnitRepository.GetQueryableAsync())
            .Where(x => x.TenantId == tenantId && x.PayStructureId == payStructureId && !x.NotIncludedInTotal && !x.IsDeduction)
            .SumAsync(x => x.BaseAmount * x.Factor);
    }
}
