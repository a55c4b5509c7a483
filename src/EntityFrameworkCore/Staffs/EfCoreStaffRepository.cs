/*
 * Queries Staff records together with their linked ABP Identity user and Job.
 * GetQueryForNavigationPropertiesAsync left-joins both onto the staff query, and the by-id, list
 * and count methods read from it. The list and count share ApplyFilter, so their matches agree.
 * Only the list orders, by staff full name by default, and pages.
 */
using System;
using Zaltavan.School.Shared;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Identity;
using Zaltavan.School.Staffs;

namespace Zaltavan.School.EntityFrameworkCore.Staffs;

public class EfCoreStaffRepository : EfCoreRepository<SchoolDbContext, Staff, Guid>, IStaffRepository
{
    public EfCoreStaffRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<StaffWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
    {
        // FirstOrDefaultAsync yields null when no staff member has this Id, so callers must check
        // the result instead of expecting an exception.
        return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.Staff.Id == id);
    }

    public virtual async Task<List<StaffWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string name = null, string surname = null, string fullName = null,
        string serialNumber = null, Gender? gender = null, string phoneNumber = null, string idNumber = null, DateTime? onboardDateMin = null, DateTime? onboardDateMax = null,
        DateTime? departureDateMin = null, DateTime? departureDateMax = null, Guid? appUserId = null, Guid? jobId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
    {
        var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, name, surname, fullName, serialNumber, gender, phoneNumber, idNumber,
            onboardDateMin, onboardDateMax, departureDateMin, departureDateMax, appUserId, jobId);
        // Custom sorting strings must use wrapper paths such as "Job.DisplayName" or
        // "Staff.OnboardDate desc"; a blank value falls back to Staff.FullName ascending.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Staff." + nameof(Staff.FullName) : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync();
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string name = null, string surname = null, string fullName = null,
        string serialNumber = null, Gender? gender = null, string phoneNumber = null, string idNumber = null, DateTime? onboardDateMin = null, DateTime? onboardDateMax = null,
        DateTime? departureDateMin = null, DateTime? departureDateMax = null, Guid? appUserId = null, Guid? jobId = null)
    {
        // Runs the same joined and filtered query with no ordering or paging, so it counts every
        // match.
        return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, name, surname, fullName, serialNumber, gender, phoneNumber, idNumber,
            onboardDateMin, onboardDateMax, departureDateMin, departureDateMax, appUserId, jobId).LongCountAsync();
    }

    /// <summary>
    /// Starts from GetQueryableAsync for Staff and reaches IdentityUser and Job through
    /// Set&lt;T&gt;(), so both types must be in the context model. A staff member whose AppUserId
    /// or JobId finds no row still appears, with AppUser or Job set to null.
    /// </summary>
    protected virtual async Task<IQueryable<StaffWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
    {
        var dbContext = await GetDbContextAsync();
        return from staff in await GetQueryableAsync()
               join appUser in dbContext.Set<IdentityUser>() on staff.AppUserId equals appUser.Id into appUsers
               from appUser in appUsers.DefaultIfEmpty()
               join job in dbContext.Set<Job>() on staff.JobId equals job.Id into jobs
               from job in jobs.DefaultIfEmpty()
               select new StaffWithNavigationProperties { Staff = staff, AppUser = appUser, Job = job };
    }

    /// <summary>
    /// Unset arguments add nothing, and set ones combine with AND. filterText ORs over six staff
    /// columns, from Name to IDNumber, but does not search the joined user or job. gender,
    /// appUserId and jobId match exactly, and the onboard and departure bounds are inclusive. For
    /// example, surname "son" with gender set keeps staff whose Surname contains "son" and whose
    /// Gender equals that value.
    /// </summary>
    protected virtual IQueryable<StaffWithNavigationProperties> ApplyFilter(IQueryable<StaffWithNavigationProperties> query, string filterText, string name, string surname, string fullName,
        string serialNumber, Gender? gender, string phoneNumber, string idNumber, DateTime? onboardDateMin, DateTime? onboardDateMax,
        DateTime? departureDateMin, DateTime? departureDateMax, Guid? appUserId, Guid? jobId)
    {
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Staff.Name.Contains(filterText) || e.Staff.Surname.Contains(filterText) || e.Staff.FullName.Contains(filterText)
                || e.Staff.SerialNumber.Contains(filterText) || e.Staff.PhoneNumber.Contains(filterText) || e.Staff.IDNumber.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Staff.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(surname), e => e.Staff.Surname.Contains(surname))
            .WhereIf(!string.IsNullOrWhiteSpace(fullName), e => e.Staff.FullName.Contains(fullName))
            .WhereIf(!string.IsNullOrWhiteSpace(serialNumber), e => e.Staff.SerialNumber.Contains(serialNumber))
            .WhereIf(gender.HasValue, e => e.Staff.Gender == gender)
            .WhereIf(!string.IsNullOrWhiteSpace(phoneNumber), e => e.Staff.PhoneNumber.Contains(phoneNumber))
            .WhereIf(!string.IsNullOrWhiteSpace(idNumber), e => e.Staff.IDNumber.Contains(idNumber))
            .WhereIf(onboardDateMin.HasValue, e => e.Staff.OnboardDate >= onboardDateMin.Value)
            .WhereIf(onboardDateMax.HasValue, e => e.Staff.OnboardDate <= onboardDateMax.Value)
            .WhereIf(departureDateMin.HasValue, e => e.Staff.DepartureDate >= departureDateMin.Value)
            .WhereIf(departureDateMax.HasValue, e => e.Staff.DepartureDate <= departureDateMax.Value)
            .WhereIf(appUserId.HasValue, e => e.Staff.AppUserId == appUserId)
            .WhereIf(jobId.HasValue, e => e.Staff.JobId == jobId);
    }
}
