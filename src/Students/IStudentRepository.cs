using System;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Students
{
    public interface IStudentRepository : IRepository<Student, Guid>
    {
        Task<StudentWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);
    }
}
