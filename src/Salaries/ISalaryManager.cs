/*
 * Domain-service contract that issues the next salary serial number for a tenant.
 */
using System;
using System.Threading.Tasks;

namespace Zaltavan.School.Salaries;

public interface ISalaryManager
{
    Task<string> GetNewSerialNumber(Guid? tenantId);
}
