/*
 * Extends the generic repository for class-staff assignments. Its queries bundle each assignment
 * with its class and staff member, and a count takes the same filters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Classes
{
    public interface IClassStaffRepository : IRepository<ClassStaff, Guid>
    {
        Task<ClassStaffWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

        /// <summary>
        /// All filters are optional; the subject, class and staff ids narrow by key. The defaults
        /// maxResultCount int.MaxValue and skipCount 0 return everything in one page.
        /// </summary>
        Task<List<ClassStaffWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, bool? isClassAdviser = null,
            bool? isHeadTeacher = null, bool? isAssistantTeacher = null, string description = null, int? displayOrderMin = null, int? displayOrderMax = null,
            Guid? subjectId = null, Guid? classId = null, Guid? staffId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

        /// <summary>
        /// Mirrors the list filters without sorting or paging, so a caller can report the total
        /// alongside a page.
        /// </summary>
        Task<long> GetCountAsync(string filterText = null, bool? isClassAdviser = null, bool? isHeadTeacher = null, bool? isAssistantTeacher = null,
            string description = null, int? displayOrderMin = null, int? displayOrderMax = null, Guid? subjectId = null, Guid? classId = null, Guid? staffId = null);
    }
}
