/*
 * Domain-service contract for resolving a tenant's current grade; GradeManager implements it.
 */
using System;
using System.Threading.Tasks;

namespace Zaltavan.School.Grades
{
    public interface IGradeManager
    {
        Task<Grade> GetCurrentGradeAsync(Guid? tenantId);
    }
}
