using System;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Students
{
    public interface IStudentRepository : IRepository<Student, Guid>
    {
    }
}
