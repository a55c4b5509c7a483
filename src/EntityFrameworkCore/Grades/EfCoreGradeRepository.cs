/*
 * Reads Grade rows for listing and counting. GetListAsync and GetCountAsync both start from the
 * repository's queryable and pass it through the same ApplyFilter, so a page and its total agree
 * when both get the same filter arguments. Only the list call then sorts and pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.Grades;

namespace Zaltavan.School.EntityFrameworkCore.Grades
{
    public class EfCoreGradeRepository : EfCoreRepository<SchoolDbContext, Grade, Guid>, IGradeRepository
    {
        public EfCoreGradeRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }

        /// <summary>
        /// Sorts by the given dynamic LINQ expression, or by BeginTime newest first when sorting is
        /// null, empty or whitespace. It then skips skipCount rows and takes at most
        /// maxResultCount, so the int.MaxValue default returns every matching row.
        /// </summary>
        public virtual async Task<List<Grade>> GetListAsync(string filterText = null, string name = null, string code = null, string description = null,
            DateTime? beginTimeMin = null, DateTime? beginTimeMax = null, DateTime? endTimeMin = null, DateTime? endTimeMax = null, string displayName = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
        {
            var query = ApplyFilter(await GetQueryableAsync(), filterText, name, code, description, beginTimeMin, beginTimeMax, endTimeMin, endTimeMax, displayName);
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? nameof(Grade.BeginTime) + " desc" : sorting);
            return await query.PageBy(skipCount, maxResultCount).ToListAsync();
        }

        public virtual async Task<long> GetCountAsync(string filterText = null, string name = null, string code = null, string description = null,
            DateTime? beginTimeMin = null, DateTime? beginTimeMax = null, DateTime? endTimeMin = null, DateTime? endTimeMax = null, string displayName = null)
        {
            // Counts the filtered rows with no sorting or paging, so the total covers every page.
            return await ApplyFilter(await GetQueryableAsync(), filterText, name, code, description, beginTimeMin, beginTimeMax, endTimeMin, endTimeMax, displayName).LongCountAsync();
        }

        protected virtual IQueryable<Grade> ApplyFilter(IQueryable<Grade> query, string filterText, string name, string code, string description,
            DateTime? beginTimeMin, DateTime? beginTimeMax, DateTime? endTimeMin, DateTime? endTimeMax, string displayName)
        {
            // Each WhereIf adds its condition only when its argument is set, and the added
            // conditions combine with AND. filterText matches when any of Name, Code, Description
            // or DisplayName contains it, and null or whitespace text arguments are ignored. Date
            // bounds are inclusive, so equal beginTimeMin and beginTimeMax keep only rows starting
            // at that exact instant, while a min later than its max yields no rows.
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.Code.Contains(filterText) || e.Description.Contains(filterText) || e.DisplayName.Contains(filterText))
                .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
                .WhereIf(!string.IsNullOrWhiteSpace(code), e => e.Code.Contains(code))
                .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
                .WhereIf(beginTimeMin.HasValue, e => e.BeginTime >= beginTimeMin.Value)
                .WhereIf(beginTimeMax.HasValue, e => e.BeginTime <= beginTimeMax.Value)
                .WhereIf(endTimeMin.HasValue, e => e.EndTime >= endTimeMin.Value)
                .WhereIf(endTimeMax.HasValue, e => e.EndTime <= endTimeMax.Value)
                .WhereIf(!string.IsNullOrWhiteSpace(displayName), e => e.DisplayName.Contains(displayName));
        }
    }
}
