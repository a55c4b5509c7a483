/*
 * Reads leave-school entries from the school database, each paired with its student through a left
 * join. One method builds the joined query and one applies the optional filters. The single, list
 * and count methods compose the two, so they see the same rows. The filters cover text, type,
 * approval state, an inclusive checkout-time range and the student id. Lists sort by a dynamic
 * path and page afterwards, defaulting to Number in descending order; the count skips both steps.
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
    /// Adds joined and filtered reads for LeaveSchool to the generic repository operations supplied
    /// by the base class.
    /// </summary>
    public class EfCoreLeaveSchoolRepository : EfCoreRepository<SchoolDbContext, LeaveSchool, Guid>, ILeaveSchoolRepository
    {
        public EfCoreLeaveSchoolRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }

        public virtual async Task<LeaveSchoolWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
        {
            // A missing id ends in an EntityNotFoundException for LeaveSchool instead of a null.
            return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.LeaveSchool.Id == id)
                ?? throw new EntityNotFoundException(typeof(LeaveSchool), id);
        }

        public virtual async Task<List<LeaveSchoolWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string number = null,
            LeaveSchoolType? leaveSchoolType = null, DateTime? checkoutTimeMin = null, DateTime? checkoutTimeMax = null, ApprovalStatus? approvalState = null,
            string reason = null, string remark = null, string checkCode = null, Guid? studentId = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
        {
            var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, number, leaveSchoolType, checkoutTimeMin, checkoutTimeMax, approvalState,
                reason, remark, checkCode, studentId);
            // Number is text, so the default descending order compares it as a string, not as a
            // number. A caller's sort string must begin with LeaveSchool. or Student. because the
            // query element is the wrapper.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "LeaveSchool.Number desc" : sorting);
            // Paging comes after sorting: skipCount 10 with maxResultCount 10 returns the second
            // page of ten in the sorted order.
            return await query.PageBy(skipCount, maxResultCount).ToListAsync();
        }

        public virtual async Task<long> GetCountAsync(string filterText = null, string number = null,
            LeaveSchoolType? leaveSchoolType = null, DateTime? checkoutTimeMin = null, DateTime? checkoutTimeMax = null, ApprovalStatus? approvalState = null,
            string reason = null, string remark = null, string checkCode = null, Guid? studentId = null)
        {
            // The same ten criteria go through the same filter, counted without ordering or
            // paging.
            return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, number, leaveSchoolType, checkoutTimeMin, checkoutTimeMax, approvalState,
                reason, remark, checkCode, studentId).LongCountAsync();
        }

        protected virtual async Task<IQueryable<LeaveSchoolWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
        {
            var dbContext = await GetDbContextAsync();
            // StudentId is matched against the student's Id. DefaultIfEmpty makes this a left
            // join, so an entry whose student no longer matches still appears, with Student null.
            return from leaveSchool in dbContext.LeaveSchools
                   join student in dbContext.Students on leaveSchool.StudentId equals student.Id into students
                   from student in students.DefaultIfEmpty()
                   select new LeaveSchoolWithNavigationProperties { LeaveSchool = leaveSchool, Student = student };
        }

        protected virtual IQueryable<LeaveSchoolWithNavigationProperties> ApplyFilter(IQueryable<LeaveSchoolWithNavigationProperties> query, string filterText, string number,
            LeaveSchoolType? leaveSchoolType, DateTime? checkoutTimeMin, DateTime? checkoutTimeMax, ApprovalStatus? approvalState,
            string reason, string remark, string checkCode, Guid? studentId)
        {
            // The filterText condition passes if any of Number, Reason, Remark or CheckCode
            // contains it. The specific field filters then each add their own AND condition. For
            // example, filterText "A1" with reason "sick" keeps only rows that contain "A1" in one
            // of the four fields and "sick" in Reason. The checkout bounds are inclusive, and
            // blank or null arguments add nothing.
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.LeaveSchool.Number.Contains(filterText) || e.LeaveSchool.Reason.Contains(filterText)
                    || e.LeaveSchool.Remark.Contains(filterText) || e.LeaveSchool.CheckCode.Contains(filterText))
                .WhereIf(!string.IsNullOrWhiteSpace(number), e => e.LeaveSchool.Number.Contains(number))
                .WhereIf(leaveSchoolType.HasValue, e => e.LeaveSchool.LeaveSchoolType == leaveSchoolType)
                .WhereIf(checkoutTimeMin.HasValue, e => e.LeaveSchool.CheckoutTime >= checkoutTimeMin.Value)
                .WhereIf(checkoutTimeMax.HasValue, e => e.LeaveSchool.CheckoutTime <= checkoutTimeMax.Value)
                .WhereIf(approvalState.HasValue, e => e.LeaveSchool.ApprovalState == approvalState)
                .WhereIf(!string.IsNullOrWhiteSpace(reason), e => e.LeaveSchool.Reason.Contains(reason))
                .WhereIf(!string.IsNullOrWhiteSpace(remark), e => e.LeaveSchool.Remark.Contains(remark))
                .WhereIf(!string.IsNullOrWhiteSpace(checkCode), e => e.LeaveSchool.CheckCode.Contains(checkCode))
                .WhereIf(studentId.HasValue, e => e.LeaveSchool.StudentId == studentId);
        }
    }
}
