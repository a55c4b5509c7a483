/*
 * Reads approvers from the school database, each paired with the user row its ApproverId points
 * to, through a left join. A shared query builder supplies the joined rows to the single, list and
 * count methods. A shared filter method narrows those rows by text, enum and id criteria. Lists
 * sort by a dynamic path and page, while the count uses the same filters without either, so the
 * total matches what paging walks through.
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
    /// Adds joined and filtered reads on top of the generic repository operations that the base
    /// class provides for Approver.
    /// </summary>
    public class EfCoreApproverRepository : EfCoreRepository<SchoolDbContext, Approver, Guid>, IApproverRepository
    {
        public EfCoreApproverRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }

        public virtual async Task<ApproverWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
        {
            // Looks up by the approver's own Id, not its ApproverId. A missing row turns the null
            // result into an EntityNotFoundException for Approver and that id.
            return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.Approver.Id == id)
                ?? throw new EntityNotFoundException(typeof(Approver), id);
        }

        public virtual async Task<List<ApproverWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, ApprovalType? approvalType = null,
            ApprovalStatus? approvalState = null, string approvalComment = null, string approvalRecord = null, Guid? approvalId = null, Guid? approverId = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
        {
            var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, approvalType, approvalState, approvalComment, approvalRecord, approvalId, approverId);
            // The dynamic sort path is resolved against the wrapper type, hence the "Approver."
            // prefix in the default of oldest-created first. A caller-supplied path must use the
            // same prefix, such as "AppUser.UserName", and a name that does not resolve throws
            // instead of being ignored.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Approver.CreationTime" : sorting);
            // The defaults skip nothing and take int.MaxValue rows, so a call without paging
            // arguments returns the whole filtered, sorted set.
            return await query.PageBy(skipCount, maxResultCount).ToListAsync();
        }

        public virtual async Task<List<Approver>> GetListAsync(string filterText = null, ApprovalType? approvalType = null,
            ApprovalStatus? approvalState = null, string approvalComment = null, string approvalRecord = null, Guid? approvalId = null, Guid? approverId = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
        {
            var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, approvalType, approvalState, approvalComment, approvalRecord, approvalId, approverId);
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Approver.CreationTime" : sorting);
            // The projection to the bare Approver comes after sorting and paging, so the sort may
            // still name properties of the joined user.
            return await query.PageBy(skipCount, maxResultCount).Select(e => e.Approver).ToListAsync();
        }

        public virtual async Task<long> GetCountAsync(string filterText = null, ApprovalType? approvalType = null,
            ApprovalStatus? approvalState = null, string approvalComment = null, string approvalRecord = null, Guid? approvalId = null, Guid? approverId = null)
        {
            // This applies the same filter as the lists but leaves out ordering and paging, since
            // neither changes a count.
            return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, approvalType, approvalState, approvalComment, approvalRecord, approvalId, approverId).LongCountAsync();
        }

        protected virtual async Task<IQueryable<ApproverWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
        {
            var dbContext = await GetDbContextAsync();
            // The join key is the approver's ApproverId matched against the user's Id.
            // DefaultIfEmpty makes it a left join, so an approver with no matching user still
            // appears, with AppUser null.
            return from approver in dbContext.Approvers
                   join user in dbContext.Users on approver.ApproverId equals user.Id into users
                   from user in users.DefaultIfEmpty()
                   select new ApproverWithNavigationProperties { Approver = approver, AppUser = user };
        }

        protected virtual IQueryable<ApproverWithNavigationProperties> ApplyFilter(IQueryable<ApproverWithNavigationProperties> query, string filterText, ApprovalType? approvalType,
            ApprovalStatus? approvalState, string approvalComment, string approvalRecord, Guid? approvalId, Guid? approverId)
        {
            // The conditions combine with AND, and each is added only when its argument is
            // present. The filterText condition passes if ApprovalComment or ApprovalRecord
            // contains it. approvalType and approvalState need exact enum matches. approverId is
            // compared with the approver's ApproverId column, the user key, and not with the
            // approver's own Id.
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Approver.ApprovalComment.Contains(filterText) || e.Approver.ApprovalRecord.Contains(filterText))
                .WhereIf(approvalType.HasValue, e => e.Approver.ApprovalType == approvalType)
                .WhereIf(approvalState.HasValue, e => e.Approver.ApprovalState == approvalState)
                .WhereIf(!string.IsNullOrWhiteSpace(approvalComment), e => e.Approver.ApprovalComment.Contains(approvalComment))
                .WhereIf(!string.IsNullOrWhiteSpace(approvalRecord), e => e.Approver.ApprovalRecord.Contains(approvalRecord))
                .WhereIf(approvalId.HasValue, e => e.Approver.ApprovalId == approvalId)
                .WhereIf(approverId.HasValue, e => e.Approver.ApproverId == approverId);
        }
    }
}
