/*
 * Reads approval records from the school database, each paired with its approver through a left
 * join. One query builder produces the joined rows and one filter method narrows them. The single,
 * list and count methods all start from that builder, so they agree on which rows exist. Lists
 * sort by a dynamic property path and then page. The count applies the same filters without
 * sorting or paging, so it gives the total across all pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.Approvals;

namespace Zaltavan.School.EntityFrameworkCore.Approvals
{
    /// <summary>
    /// The base class supplies the standard create, update, delete and plain query operations; the
    /// members here add joined reads and filtered search.
    /// </summary>
    public class EfCoreApprovalRecordRepository : EfCoreRepository<SchoolDbContext, ApprovalRecord, Guid>, IApprovalRecordRepository
    {
        public EfCoreApprovalRecordRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }

        public virtual async Task<ApprovalRecordWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
        {
            // Matches on the record's own id. When no row matches, FirstOrDefaultAsync yields
            // null, so the ?? throws an EntityNotFoundException naming ApprovalRecord and the id
            // instead of returning null.
            return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.ApprovalRecord.Id == id)
                ?? throw new EntityNotFoundException(typeof(ApprovalRecord), id);
        }

        public virtual async Task<List<ApprovalRecordWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string record = null, string comment = null,
            Guid? approvalId = null, Guid? approverId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
        {
            var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, record, comment, approvalId, approverId);
            // The query element is the wrapper, so sort paths start with its property name, and a
            // caller's string must use the same form, such as "ApprovalRecord.Comment desc". A
            // null or blank sorting sorts oldest-created first.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "ApprovalRecord.CreationTime" : sorting);
            // PageBy skips and then takes: skipCount 20 with maxResultCount 10 returns the 21st to
            // 30th sorted rows, and the defaults return every row.
            return await query.PageBy(skipCount, maxResultCount).ToListAsync();
        }

        public virtual async Task<List<ApprovalRecord>> GetListAsync(string filterText = null, string record = null, string comment = null,
            Guid? approvalId = null, Guid? approverId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
        {
            var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, record, comment, approvalId, approverId);
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "ApprovalRecord.CreationTime" : sorting);
            // Sorting and paging run on the joined rows before the projection, so the sort path
            // keeps the ApprovalRecord prefix even though only the records come back.
            return await query.PageBy(skipCount, maxResultCount).Select(e => e.ApprovalRecord).ToListAsync();
        }

        public virtual async Task<long> GetCountAsync(string filterText = null, string record = null, string comment = null, Guid? approvalId = null, Guid? approverId = null)
        {
            // There is no ordering or paging here, so the result is the full filtered total that
            // the paged lists are cut from.
            return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, record, comment, approvalId, approverId).LongCountAsync();
        }

        protected virtual async Task<IQueryable<ApprovalRecordWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
        {
            var dbContext = await GetDbContextAsync();
            // This is a left outer join: joining into a group and then calling DefaultIfEmpty
            // keeps a record whose ApproverId matches no approver, with Approver left null. The
            // query is only built here and runs when a caller materializes it.
            return from approvalRecord in dbContext.ApprovalRecords
                   join approver in dbContext.Approvers on approvalRecord.ApproverId equals approver.Id into approvers
                   from approver in approvers.DefaultIfEmpty()
                   select new ApprovalRecordWithNavigationProperties { ApprovalRecord = approvalRecord, Approver = approver };
        }

        protected virtual IQueryable<ApprovalRecordWithNavigationProperties> ApplyFilter(IQueryable<ApprovalRecordWithNavigationProperties> query, string filterText, string record, string comment,
            Guid? approvalId, Guid? approverId)
        {
            // Each WhereIf adds its condition only when its argument is given, and the added
            // conditions combine with AND, so null, empty or whitespace strings and null ids
            // narrow nothing. The filterText condition passes if either Record or Comment contains
            // it. For example, "late" keeps a row whose comment holds "late" even when its record
            // does not.
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.ApprovalRecord.Record.Contains(filterText) || e.ApprovalRecord.Comment.Contains(filterText))
                .WhereIf(!string.IsNullOrWhiteSpace(record), e => e.ApprovalRecord.Record.Contains(record))
                .WhereIf(!string.IsNullOrWhiteSpace(comment), e => e.ApprovalRecord.Comment.Contains(comment))
                .WhereIf(approvalId.HasValue, e => e.ApprovalRecord.ApprovalId == approvalId)
                .WhereIf(approverId.HasValue, e => e.ApprovalRecord.ApproverId == approverId);
        }
    }
}
