/*
 * Repository for class-change history records that adds filtered listing and counting to the
 * generic repository for StudentClassHistory.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Students;

public interface IStudentClassHistoryRepository : IRepository<StudentClassHistory, Guid>
{
    /// <summary>
    /// With the defaults, the page size is int.MaxValue and nothing is skipped.
    /// </summary>
    Task<List<StudentClassHistory>> GetListAsync(string filterText = null, Guid? studentId = null, Guid? classId = null, string reason = null,
        DateTime? changedTimeMin = null, DateTime? changedTimeMax = null, StudentClassChangeType? changeType = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

    /// <summary>
    /// Takes the same filters as GetListAsync but has no sorting or paging, so it can give the
    /// total that goes with one page of the list.
    /// </summary>
    Task<long> GetCountAsync(string filterText = null, Guid? studentId = null, Guid? classId = null, string reason = null,
        DateTime? changedTimeMin = null, DateTime? changedTimeMax = null, StudentClassChangeType? changeType = null);
}
