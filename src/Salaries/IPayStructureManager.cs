/*
 * Domain-service contract for a pay structure's total pay, scoped by tenant id.
 */
using System;
using System.Threading.Tasks;

namespace Zaltavan.School.Salaries;

public interface IPayStructureManager
{
    Task<decimal> GetTotalPayAmount(Guid? tenantId, Guid payStructureId);
}
