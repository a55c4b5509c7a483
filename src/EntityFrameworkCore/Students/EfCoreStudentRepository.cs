using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.Students;

namespace Zaltavan.School.EntityFrameworkCore.Students
{
    public class EfCoreStudentRepository : EfCoreRepository<SchoolDbContext, Student, Guid>, IStudentRepository
    {
        public EfCoreStudentRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }

        // Null when there is no such student: callers fall back on defaults.
        public virtual async Task<StudentWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
        {
            var dbContext = await GetDbContextAsync();
            return await (from student in dbContext.Students
                          join term in dbContext.Terms on student.TermId equals term.Id into terms
                          from term in terms.DefaultIfEmpty()
                          where student.Id == id
                          select new StudentWithNavigationProperties { Student = student, Term = term }).FirstOrDefaultAsync();
        }
    }
}
