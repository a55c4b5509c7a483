/*
 * Domain service that picks a tenant's current grade by querying the grade repository and
 * comparing each grade's span with the ABP clock.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Services;

namespace Zaltavan.School.Grades
{
    public class GradeManager : DomainService, IGradeManager
    {
        protected IGradeRepository _gradeRepository;

        public GradeManager(IGradeRepository gradeRepository)
        {
            _gradeRepository = gradeRepository;
        }

        public virtual async Task<Grade> GetCurrentGradeAsync(Guid? tenantId)
        {
            var now = Clock.Now;
            // Both bounds are inclusive, and a null tenantId matches only grades whose TenantId is
            // null. If two grades both cover now, the one with the later BeginTime is returned; if
            // none does, the result is null.
            return await (await _gradeRepository.GetQueryableAsync())
                .Where(x => x.TenantId == tenantId && x.BeginTime <= now && x.EndTime >= now)
                .OrderByDescending(x => x.BeginTime)
                .FirstOrDefaultAsync();
        }
    }
}
