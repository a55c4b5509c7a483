using System;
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
    }
}
