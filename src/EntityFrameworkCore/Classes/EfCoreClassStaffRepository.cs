/*
 * Queries class staff assignments with their class and staff member attached, using two left joins
 * off the ClassStaffs set. The single lookup, the paged list and the count all start from
 * GetQueryForNavigationPropertiesAsync. The list and the count share ApplyFilter, so a count with
 * the same arguments reports how many rows the list pages through. Filters read only columns of
 * ClassStaff itself, including its SubjectId, ClassId and StaffId keys.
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
using Zaltavan.School.Classes;

namespace Zaltavan.School.EntityFrameworkCore.Classes
{
    public class EfCoreClassStaffRepository : EfCoreRepository<SchoolDbContext, ClassStaff, Guid>, IClassStaffRepository
    {
        public EfCoreClassStaffRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }

        /// <summary>
        /// Finds one assignment by id in the joined query. When none matches, it throws
        /// EntityNotFoundException with the ClassStaff type and the id instead of returning null.
        /// </summary>
        public virtual async Task<ClassStaffWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
        {
            return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.ClassStaff.Id == id)
                ?? throw new EntityNotFoundException(typeof(ClassStaff), id);
        }

        public virtual async Task<List<ClassStaffWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, bool? isClassAdviser = null,
            bool? isHeadTeacher = null, bool? isAssistantTeacher = null, string description = null, int? displayOrderMin = null, int? displayOrderMax = null,
            Guid? subjectId = null, Guid? classId = null, Guid? staffId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
        {
            var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, isClassAdviser, isHeadTeacher, isAssistantTeacher, description, displayOrderMin, displayOrderMax, subjectId, classId, staffId);
            // When sorting is blank, rows come back by "ClassStaff.DisplayOrder" ascending. Any
            // supplied sort must likewise start with the ClassStaff, Class or Staff member of the
            // joined shape.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "ClassStaff.DisplayOrder" : sorting);
            // Paging follows the sort. For example, skipCount 25 with maxResultCount 25 gives the
            // second page of 25 assignments.
            return await query.PageBy(skipCount, maxResultCount).ToListAsync();
        }

        public virtual async Task<long> GetCountAsync(string filterText = null, bool? isClassAdviser = null, bool? isHeadTeacher = null, bool? isAssistantTeacher = null,
            string description = null, int? displayOrderMin = null, int? displayOrderMax = null, Guid? subjectId = null, Guid? classId = null, Guid? staffId = null)
        {
            // Runs the same joined query and filters as the list but returns only LongCountAsync,
            // ignoring sort and paging, so it can serve as the total for a paged view.
            return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, isClassAdviser, isHeadTeacher, isAssistantTeacher, description, displayOrderMin, displayOrderMax, subjectId, classId, staffId).LongCountAsync();
        }

        protected virtual async Task<IQueryable<ClassStaffWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
        {
            var dbContext = await GetDbContextAsync();
            // Each into/DefaultIfEmpty pair is a left join. An assignment whose ClassId or StaffId
            // has no matching row is kept, with Class or Staff set to null. The joins match on Id,
            // so each assignment yields a single row.
            return from classStaff in dbContext.ClassStaffs
                   join @class in dbContext.Classes on classStaff.ClassId equals @class.Id into classes
                   from @class in classes.DefaultIfEmpty()
                   join staff in dbContext.Staffs on classStaff.StaffId equals staff.Id into staffs
                   from staff in staffs.DefaultIfEmpty()
                   select new ClassStaffWithNavigationProperties { ClassStaff = classStaff, Class = @class, Staff = staff };
        }

        protected virtual IQueryable<ClassStaffWithNavigationProperties> ApplyFilter(IQueryable<ClassStaffWithNavigationProperties> query, string filterText,
            bool? isClassAdviser, bool? isHeadTeacher, bool? isAssistantTeacher, string description, int? displayOrderMin, int? displayOrderMax,
            Guid? subjectId, Guid? classId, Guid? staffId)
        {
            // filterText here looks only in Description, the same column the description argument
            // checks. Passing both therefore requires each text to appear there. The three role
            // flags match exactly when given: isHeadTeacher true with isAssistantTeacher false
            // keeps only rows with both flags set that way. The id filters compare the
            // assignment's own foreign keys.
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.ClassStaff.Description.Contains(filterText))
                .WhereIf(isClassAdviser.HasValue, e => e.ClassStaff.IsClassAdviser == isClassAdviser)
                .WhereIf(isHeadTeacher.HasValue, e => e.ClassStaff.IsHeadTeacher == isHeadTeacher)
                .WhereIf(isAssistantTeacher.HasValue, e => e.ClassStaff.IsAssistantTeacher == isAssistantTeacher)
                .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.ClassStaff.Description.Contains(description))
                .WhereIf(displayOrderMin.HasValue, e => e.ClassStaff.DisplayOrder >= displayOrderMin.Value)
                .WhereIf(displayOrderMax.HasValue, e => e.ClassStaff.DisplayOrder <= displayOrderMax.Value)
                .WhereIf(subjectId.HasValue, e => e.ClassStaff.SubjectId == subjectId)
                .WhereIf(classId.HasValue, e => e.ClassStaff.ClassId == classId)
                .WhereIf(staffId.HasValue, e => e.ClassStaff.StaffId == staffId);
        }
    }
}
