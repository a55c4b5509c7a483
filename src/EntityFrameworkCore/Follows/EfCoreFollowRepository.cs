/*
 * Queries follow-up records with their follow-up way, follow status and student attached, built
 * from three left joins off the repository's follow queryable. The lookup by id, the paged list
 * and the count all start from that joined query. The list and the count pass the same thirteen
 * filter arguments through ApplyFilter, and only the list sorts and pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.Follows;
using Zaltavan.School.Students;

namespace Zaltavan.School.EntityFrameworkCore.Follows;

public class EfCoreFollowRepository : EfCoreRepository<SchoolDbContext, Follow, Guid>, IFollowRepository
{
    public EfCoreFollowRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<FollowWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
    {
        // Returns null when no follow has this id. Each attached navigation can also be null on
        // its own.
        return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.Follow.Id == id);
    }

    public virtual async Task<List<FollowWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string record = null, DateTime? followUpTimeMin = null, DateTime? followUpTimeMax = null,
        DateTime? nextFollowUpTimeMin = null, DateTime? nextFollowUpTimeMax = null, string source = null, int? sourceType = null, int? recordType = null,
        Guid? followUpWayId = null, Guid? followStatusId = null, Guid? studentId = null, Guid? appUserId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
    {
        // The long argument list is positional and must line up with the ApplyFilter signature.
        // For example, the four DateTime bounds and the two int filters could be swapped within
        // their type without a compile error.
        var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, record, followUpTimeMin, followUpTimeMax, nextFollowUpTimeMin, nextFollowUpTimeMax,
            source, sourceType, recordType, followUpWayId, followStatusId, studentId, appUserId);
        // The default sort "Follow.FollowUpTime desc" puts the most recent follow-ups first. A
        // supplied sort replaces it and must use a member prefix such as Follow or Student.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Follow." + nameof(Follow.FollowUpTime) + " desc" : sorting);
        // Paging runs after the sort. For example, skipCount 0 with maxResultCount 10 returns the
        // ten latest follow-ups under the default order.
        return await query.PageBy(skipCount, maxResultCount).ToListAsync();
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string record = null, DateTime? followUpTimeMin = null, DateTime? followUpTimeMax = null,
        DateTime? nextFollowUpTimeMin = null, DateTime? nextFollowUpTimeMax = null, string source = null, int? sourceType = null, int? recordType = null,
        Guid? followUpWayId = null, Guid? followStatusId = null, Guid? studentId = null, Guid? appUserId = null)
    {
        // Counts with the identical join and filter chain, without ordering or paging, so the
        // result is the total across all pages of the list.
        return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, record, followUpTimeMin, followUpTimeMax, nextFollowUpTimeMin, nextFollowUpTimeMax,
            source, sourceType, recordType, followUpWayId, followStatusId, studentId, appUserId).LongCountAsync();
    }

    protected virtual async Task<IQueryable<FollowWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
    {
        var dbContext = await GetDbContextAsync();
        // Each into/DefaultIfEmpty pair is a left join on Id. A follow keeps its row with
        // FollowUpWay, FollowStatus or Student null when the matching key finds nothing. AppUserId
        // is filtered on but has no joined row.
        return from follow in await GetQueryableAsync()
               join followUpWay in dbContext.Set<FollowUpWay>() on follow.FollowUpWayId equals followUpWay.Id into followUpWays
               from followUpWay in followUpWays.DefaultIfEmpty()
               join followStatus in dbContext.Set<FollowStatus>() on follow.FollowStatusId equals followStatus.Id into followStatuses
               from followStatus in followStatuses.DefaultIfEmpty()
               join student in dbContext.Set<Student>() on follow.StudentId equals student.Id into students
               from student in students.DefaultIfEmpty()
               select new FollowWithNavigationProperties { Follow = follow, FollowUpWay = followUpWay, FollowStatus = followStatus, Student = student };
    }

    protected virtual IQueryable<FollowWithNavigationProperties> ApplyFilter(IQueryable<FollowWithNavigationProperties> query, string filterText, string record,
        DateTime? followUpTimeMin, DateTime? followUpTimeMax, DateTime? nextFollowUpTimeMin, DateTime? nextFollowUpTimeMax, string source, int? sourceType, int? recordType,
        Guid? followUpWayId, Guid? followStatusId, Guid? studentId, Guid? appUserId)
    {
        // Both time windows are inclusive and compare full DateTime values, so a followUpTimeMax
        // at midnight leaves out records later that same day. The FollowUpTime and
        // NextFollowUpTime windows combine by AND. sourceType and recordType compare integers
        // exactly, and filterText matches when either Record or Source contains it.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Follow.Record.Contains(filterText) || e.Follow.Source.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(record), e => e.Follow.Record.Contains(record))
            .WhereIf(followUpTimeMin.HasValue, e => e.Follow.FollowUpTime >= followUpTimeMin.Value)
            .WhereIf(followUpTimeMax.HasValue, e => e.Follow.FollowUpTime <= followUpTimeMax.Value)
            .WhereIf(nextFollowUpTimeMin.HasValue, e => e.Follow.NextFollowUpTime >= nextFollowUpTimeMin.Value)
            .WhereIf(nextFollowUpTimeMax.HasValue, e => e.Follow.NextFollowUpTime <= nextFollowUpTimeMax.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(source), e => e.Follow.Source.Contains(source))
            .WhereIf(sourceType.HasValue, e => e.Follow.SourceType == sourceType)
            .WhereIf(recordType.HasValue, e => e.Follow.RecordType == recordType)
            .WhereIf(followUpWayId.HasValue, e => e.Follow.FollowUpWayId == followUpWayId)
            .WhereIf(followStatusId.HasValue, e => e.Follow.FollowStatusId == followStatusId)
            .WhereIf(studentId.HasValue, e => e.Follow.StudentId == studentId)
            .WhereIf(appUserId.HasValue, e => e.Follow.AppUserId == appUserId);
    }
}
