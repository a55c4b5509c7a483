/*
 * Queries the links between students and classes. ApplyFilter holds the criteria that GetListAsync
 * and GetCountAsync share. GetListAsync adds four more criteria, then sorts and pages.
 * GetCountAsync counts only what ApplyFilter keeps, so those four extra criteria do not affect it.
 * Queries compose until ToListAsync or LongCountAsync runs them.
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

public class EfCoreStudentClassRepository : EfCoreRepository<SchoolDbContext, StudentClass, Guid>, IStudentClassRepository
{
    public EfCoreStudentClassRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<List<StudentClass>> GetListAsync(string filterText = null, Guid? studentId = null, Guid? classId = null, bool? isMajor = null,
        DateTime? checkInDateMin = null, DateTime? checkInDateMax = null, string checkInReason = null, DateTime? checkOutDateMin = null, DateTime? checkOutDateMax = null,
        string checkOutReason = null, string description = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0,
        bool? excludeTransferredAway = null, bool? isValid = null, bool? isDismiss = null, bool? isEnabled = null)
    {
        // The context is fetched up front because the isDismiss predicate below reaches into its
        // Classes set inside the same query.
        var dbContext = await GetDbContextAsync();
        var query = ApplyFilter(await GetQueryableAsync(), filterText, studentId, classId, isMajor, checkInDateMin, checkInDateMax, checkInReason,
                checkOutDateMin, checkOutDateMax, checkOutReason, description, isActive, displayOrderMin, displayOrderMax)
            .WhereIf(excludeTransferredAway == true, e => e.CheckOutDate == null)
            .WhereIf(isValid.HasValue, e => e.IsActive == isValid)
            .WhereIf(isEnabled.HasValue, e => e.IsActive == isEnabled)
            .WhereIf(isDismiss.HasValue, e => dbContext.Classes.Any(c => c.Id == e.ClassId && c.IsActive != isDismiss));
        // The default order puts IsMajor rows first, then ascending DisplayOrder; a caller's
        // Dynamic LINQ string replaces both.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "IsMajor desc, DisplayOrder" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync();
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, Guid? studentId = null, Guid? classId = null, bool? isMajor = null,
        DateTime? checkInDateMin = null, DateTime? checkInDateMax = null, string checkInReason = null, DateTime? checkOutDateMin = null, DateTime? checkOutDateMax = null,
        string checkOutReason = null, string description = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, studentId, classId, isMajor, checkInDateMin, checkInDateMax, checkInReason,
            checkOutDateMin, checkOutDateMax, checkOutReason, description, isActive, displayOrderMin, displayOrderMax).LongCountAsync();
    }

    protected virtual IQueryable<StudentClass> ApplyFilter(IQueryable<StudentClass> query, string filterText, Guid? studentId, Guid? classId, bool? isMajor,
        DateTime? checkInDateMin, DateTime? checkInDateMax, string checkInReason, DateTime? checkOutDateMin, DateTime? checkOutDateMax,
        string checkOutReason, string description, bool? isActive, int? displayOrderMin, int? displayOrderMax)
    {
        // filterText matches when any of CheckInReason, CheckOutReason or Description contains it,
        // while the other criteria combine with AND. All bounds are inclusive. A row with a null
        // CheckOutDate fails any checkout bound, so giving checkOutDateMin drops rows not yet
        // checked out.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.CheckInReason.Contains(filterText) || e.CheckOutReason.Contains(filterText) || e.Description.Contains(filterText))
            .WhereIf(studentId.HasValue, e => e.StudentId == studentId)
            .WhereIf(classId.HasValue, e => e.ClassId == classId)
            .WhereIf(isMajor.HasValue, e => e.IsMajor == isMajor)
            .WhereIf(checkInDateMin.HasValue, e => e.CheckInDate >= checkInDateMin.Value)
            .WhereIf(checkInDateMax.HasValue, e => e.CheckInDate <= checkInDateMax.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(checkInReason), e => e.CheckInReason.Contains(checkInReason))
            .WhereIf(checkOutDateMin.HasValue, e => e.CheckOutDate >= checkOutDateMin.Value)
            .WhereIf(checkOutDateMax.HasValue, e => e.CheckOutDate <= checkOutDateMax.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(checkOutReason), e => e.CheckOutReason.Contains(checkOutReason))
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
            .WhereIf(isActive.HasValue, e => e.IsActive == isActive)
            .WhereIf(displayOrderMin.HasValue, e => e.DisplayOrder >= displayOrderMin.Value)
            .WhereIf(displayOrderMax.HasValue, e => e.DisplayOrder <= displayOrderMax.Value);
    }
}
