/*
 * Reads student class history rows for search screens: ApplyFilter narrows the entity set by each
 * criterion a caller supplies, GetListAsync then sorts and pages that query, and GetCountAsync
 * counts the same filtered set, so a page and its total agree. Nothing is loaded until ToListAsync
 * or LongCountAsync runs the composed query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.Students;

namespace Zaltavan.School.EntityFrameworkCore.Students;

public class EfCoreStudentClassHistoryRepository : EfCoreRepository<SchoolDbContext, StudentClassHistory, Guid>, IStudentClassHistoryRepository
{
    public EfCoreStudentClassHistoryRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<List<StudentClassHistory>> GetListAsync(string filterText = null, Guid? studentId = null, Guid? classId = null, string reason = null,
        DateTime? changedTimeMin = null, DateTime? changedTimeMax = null, StudentClassChangeType? changeType = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, studentId, classId, reason, changedTimeMin, changedTimeMax, changeType);
        // With no sorting the newest change comes first. A caller's string is parsed by
        // System.Linq.Dynamic.Core and must name StudentClassHistory properties, such as
        // "StudentId, ChangedTime desc".
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? nameof(StudentClassHistory.ChangedTime) + " desc" : sorting);
        // PageBy skips skipCount rows and takes maxResultCount rows; the int.MaxValue default
        // returns every match.
        return await query.PageBy(skipCount, maxResultCount).ToListAsync();
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, Guid? studentId = null, Guid? classId = null, string reason = null,
        DateTime? changedTimeMin = null, DateTime? changedTimeMax = null, StudentClassChangeType? changeType = null)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, studentId, classId, reason, changedTimeMin, changedTimeMax, changeType).LongCountAsync();
    }

    protected virtual IQueryable<StudentClassHistory> ApplyFilter(IQueryable<StudentClassHistory> query, string filterText, Guid? studentId, Guid? classId, string reason,
        DateTime? changedTimeMin, DateTime? changedTimeMax, StudentClassChangeType? changeType)
    {
        // Each WhereIf adds its predicate only when its condition holds, so null or blank
        // arguments drop out. filterText and reason both search Reason and combine with AND, so
        // giving both requires both substrings. Date bounds are inclusive: changedTimeMin set
        // alone keeps rows at or after it.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Reason.Contains(filterText))
            .WhereIf(studentId.HasValue, e => e.StudentId == studentId)
            .WhereIf(classId.HasValue, e => e.ClassId == classId)
            .WhereIf(!string.IsNullOrWhiteSpace(reason), e => e.Reason.Contains(reason))
            .WhereIf(changedTimeMin.HasValue, e => e.ChangedTime >= changedTimeMin.Value)
            .WhereIf(changedTimeMax.HasValue, e => e.ChangedTime <= changedTimeMax.Value)
            .WhereIf(changeType.HasValue, e => e.ChangeType == changeType);
    }
}
