/*
 * Reads salary records joined to the staff member and the pay structure they reference. It offers
 * a lookup by id, a list filtered on about thirty criteria with sorting and paging, and a count
 * under the same criteria. GetQueryForNavigationPropertiesAsync builds the left-joined query that
 * every read starts from. ApplyFilter adds one condition per supplied argument. The list and count
 * methods repeat the same long positional argument list, so the count stays equal to the total
 * behind the list's pages only while the two calls stay in step.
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
using Zaltavan.School.Salaries;

namespace Zaltavan.School.EntityFrameworkCore.Salaries;

/// <summary>
/// Builds on the ABP EF Core repository, which provides the standard entity operations and
/// GetDbContextAsync.
/// </summary>
public class EfCoreSalaryRepository : EfCoreRepository<SchoolDbContext, Salary, Guid>, ISalaryRepository
{
    public EfCoreSalaryRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    /// <summary>
    /// Finds the joined row whose salary id equals id. A null result becomes an
    /// EntityNotFoundException naming Salary and the id, so the method never returns null.
    /// </summary>
    public virtual async Task<SalaryWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
    {
        return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.Salary.Id == id)
            ?? throw new EntityNotFoundException(typeof(Salary), id);
    }

    /// <summary>
    /// Every filter defaults to null, meaning "no condition". A call with only the defaults returns
    /// all salaries, sorted by serial number descending.
    /// </summary>
    public virtual async Task<List<SalaryWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string name = null, string displayName = null,
        DateTime? dateMin = null, DateTime? dateMax = null, string description = null,
        decimal? salaryBeforeTaxMin = null, decimal? salaryBeforeTaxMax = null, decimal? individualIncomeTaxMin = null, decimal? individualIncomeTaxMax = null,
        decimal? otherDeductedMin = null, decimal? otherDeductedMax = null, decimal? actualPaidMin = null, decimal? actualPaidMax = null, Guid? paymentMethodId = null,
        decimal? attendanceDueDaysMin = null, decimal? attendanceDueDaysMax = null, decimal? attendanceDaysMin = null, decimal? attendanceDaysMax = null,
        decimal? positionAttendanceDueDaysMin = null, decimal? positionAttendanceDueDaysMax = null, decimal? positionAttendanceDaysMin = null, decimal? positionAttendanceDaysMax = null,
        string serialNumber = null, DateTime? salaryDateMin = null, DateTime? salaryDateMax = null, string comment = null, decimal? plannedCostMin = null, decimal? plannedCostMax = null,
        Guid? staffId = null, Guid? payStructureId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
    {
        // Arguments go to ApplyFilter by position, and long runs of them share the type decimal?
        // or DateTime?. Swapping two neighbours would still compile yet filter the wrong column.
        // The order here must match both ApplyFilter's parameters and the call in GetCountAsync.
        var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, name, displayName, dateMin, dateMax, description,
            salaryBeforeTaxMin, salaryBeforeTaxMax, individualIncomeTaxMin, individualIncomeTaxMax, otherDeductedMin, otherDeductedMax, actualPaidMin, actualPaidMax, paymentMethodId,
            attendanceDueDaysMin, attendanceDueDaysMax, attendanceDaysMin, attendanceDaysMax, positionAttendanceDueDaysMin, positionAttendanceDueDaysMax, positionAttendanceDaysMin, positionAttendanceDaysMax,
            serialNumber, salaryDateMin, salaryDateMax, comment, plannedCostMin, plannedCostMax, staffId, payStructureId);
        // With no sorting given, rows come back by SerialNumber descending. SerialNumber is a
        // string (it is matched with Contains), so the comparison is textual rather than numeric:
        // descending puts "9" ahead of "10", because "9" compares above "1". A custom string must
        // use a "Salary.", "Staff." or "PayStructure." path, since Dynamic LINQ evaluates it
        // against the wrapper type.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Salary." + nameof(Salary.SerialNumber) + " desc" : sorting);
        // PageBy skips skipCount rows and then takes maxResultCount. Skip 0 with max 25 returns
        // the first 25 sorted rows; the defaults return every row.
        return await query.PageBy(skipCount, maxResultCount).ToListAsync();
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string name = null, string displayName = null,
        DateTime? dateMin = null, DateTime? dateMax = null, string description = null,
        decimal? salaryBeforeTaxMin = null, decimal? salaryBeforeTaxMax = null, decimal? individualIncomeTaxMin = null, decimal? individualIncomeTaxMax = null,
        decimal? otherDeductedMin = null, decimal? otherDeductedMax = null, decimal? actualPaidMin = null, decimal? actualPaidMax = null, Guid? paymentMethodId = null,
        decimal? attendanceDueDaysMin = null, decimal? attendanceDueDaysMax = null, decimal? attendanceDaysMin = null, decimal? attendanceDaysMax = null,
        decimal? positionAttendanceDueDaysMin = null, decimal? positionAttendanceDueDaysMax = null, decimal? positionAttendanceDaysMin = null, decimal? positionAttendanceDaysMax = null,
        string serialNumber = null, DateTime? salaryDateMin = null, DateTime? salaryDateMax = null, string comment = null, decimal? plannedCostMin = null, decimal? plannedCostMax = null,
        Guid? staffId = null, Guid? payStructureId = null)
    {
        // Applies the same filter as the list but no sorting or paging, and counts with
        // LongCountAsync. The result is therefore the full number of matching salaries.
        return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, name, displayName, dateMin, dateMax, description,
            salaryBeforeTaxMin, salaryBeforeTaxMax, individualIncomeTaxMin, individualIncomeTaxMax, otherDeductedMin, otherDeductedMax, actualPaidMin, actualPaidMax, paymentMethodId,
            attendanceDueDaysMin, attendanceDueDaysMax, attendanceDaysMin, attendanceDaysMax, positionAttendanceDueDaysMin, positionAttendanceDueDaysMax, positionAttendanceDaysMin, positionAttendanceDaysMax,
            serialNumber, salaryDateMin, salaryDateMax, comment, plannedCostMin, plannedCostMax, staffId, payStructureId).LongCountAsync();
    }

    protected virtual async Task<IQueryable<SalaryWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
    {
        var dbContext = await GetDbContextAsync();
        // Both joins are left outer joins. A salary whose StaffId or PayStructureId matches no row
        // is kept, with Staff or PayStructure set to null.
        return from salary in dbContext.Salaries
               join staff in dbContext.Staffs on salary.StaffId equals staff.Id into staffs
               from staff in staffs.DefaultIfEmpty()
               join payStructure in dbContext.PayStructures on salary.PayStructureId equals payStructure.Id into payStructures
               from payStructure in payStructures.DefaultIfEmpty()
               select new SalaryWithNavigationProperties { Salary = salary, Staff = staff, PayStructure = payStructure };
    }

    /// <summary>
    /// Parameters come in min/max pairs per numeric or date column, plus text, id and free-text
    /// arguments. The order of this list is what both callers depend on.
    /// </summary>
    protected virtual IQueryable<SalaryWithNavigationProperties> ApplyFilter(IQueryable<SalaryWithNavigationProperties> query, string filterText, string name, string displayName,
        DateTime? dateMin, DateTime? dateMax, string description,
        decimal? salaryBeforeTaxMin, decimal? salaryBeforeTaxMax, decimal? individualIncomeTaxMin, decimal? individualIncomeTaxMax,
        decimal? otherDeductedMin, decimal? otherDeductedMax, decimal? actualPaidMin, decimal? actualPaidMax, Guid? paymentMethodId,
        decimal? attendanceDueDaysMin, decimal? attendanceDueDaysMax, decimal? attendanceDaysMin, decimal? attendanceDaysMax,
        decimal? positionAttendanceDueDaysMin, decimal? positionAttendanceDueDaysMax, decimal? positionAttendanceDaysMin, decimal? positionAttendanceDaysMax,
        string serialNumber, DateTime? salaryDateMin, DateTime? salaryDateMax, string comment, decimal? plannedCostMin, decimal? plannedCostMax,
        Guid? staffId, Guid? payStructureId)
    {
        // filterText matches when Name, DisplayName, Description, SerialNumber or Comment contains
        // it; the other arguments AND further conditions onto that. Bounds are inclusive and
        // compare full DateTime values. If Date or SalaryDate holds a time of day, a max given as
        // midnight excludes later rows on that date. The attendance day columns are decimal, so a
        // bound such as 21.5 is honoured as is. The payment method, staff and pay structure
        // filters test the salary's own foreign keys, so they do not depend on the joined rows
        // existing.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Salary.Name.Contains(filterText) || e.Salary.DisplayName.Contains(filterText) || e.Salary.Description.Contains(filterText)
                || e.Salary.SerialNumber.Contains(filterText) || e.Salary.Comment.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Salary.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(displayName), e => e.Salary.DisplayName.Contains(displayName))
            .WhereIf(dateMin.HasValue, e => e.Salary.Date >= dateMin.Value)
            .WhereIf(dateMax.HasValue, e => e.Salary.Date <= dateMax.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Salary.Description.Contains(description))
            .WhereIf(salaryBeforeTaxMin.HasValue, e => e.Salary.SalaryBeforeTax >= salaryBeforeTaxMin.Value)
            .WhereIf(salaryBeforeTaxMax.HasValue, e => e.Salary.SalaryBeforeTax <= salaryBeforeTaxMax.Value)
            .WhereIf(individualIncomeTaxMin.HasValue, e => e.Salary.IndividualIncomeTax >= individualIncomeTaxMin.Value)
            .WhereIf(individualIncomeTaxMax.HasValue, e => e.Salary.IndividualIncomeTax <= individualIncomeTaxMax.Value)
            .WhereIf(otherDeductedMin.HasValue, e => e.Salary.OtherDeducted >= otherDeductedMin.Value)
            .WhereIf(otherDeductedMax.HasValue, e => e.Salary.OtherDeducted <= otherDeductedMax.Value)
            .WhereIf(actualPaidMin.HasValue, e => e.Salary.ActualPaid >= actualPaidMin.Value)
            .WhereIf(actualPaidMax.HasValue, e => e.Salary.ActualPaid <= actualPaidMax.Value)
            .WhereIf(paymentMethodId.HasValue, e => e.Salary.PaymentMethodId == paymentMethodId)
            .WhereIf(attendanceDueDaysMin.HasValue, e => e.Salary.AttendanceDueDays >= attendanceDueDaysMin.Value)
            .WhereIf(attendanceDueDaysMax.HasValue, e => e.Salary.AttendanceDueDays <= attendanceDueDaysMax.Value)
            .WhereIf(attendanceDaysMin.HasValue, e => e.Salary.AttendanceDays >= attendanceDaysMin.Value)
            .WhereIf(attendanceDaysMax.HasValue, e => e.Salary.AttendanceDays <= attendanceDaysMax.Value)
            .WhereIf(positionAttendanceDueDaysMin.HasValue, e => e.Salary.PositionAttendanceDueDays >= positionAttendanceDueDaysMin.Value)
            .WhereIf(positionAttendanceDueDaysMax.HasValue, e => e.Salary.PositionAttendanceDueDays <= positionAttendanceDueDaysMax.Value)
            .WhereIf(positionAttendanceDaysMin.HasValue, e => e.Salary.PositionAttendanceDays >= positionAttendanceDaysMin.Value)
            .WhereIf(positionAttendanceDaysMax.HasValue, e => e.Salary.PositionAttendanceDays <= positionAttendanceDaysMax.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(serialNumber), e => e.Salary.SerialNumber.Contains(serialNumber))
            .WhereIf(salaryDateMin.HasValue, e => e.Salary.SalaryDate >= salaryDateMin.Value)
            .WhereIf(salaryDateMax.HasValue, e => e.Salary.SalaryDate <= salaryDateMax.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(comment), e => e.Salary.Comment.Contains(comment))
            .WhereIf(plannedCostMin.HasValue, e => e.Salary.PlannedCost >= plannedCostMin.Value)
            .WhereIf(plannedCostMax.HasValue, e => e.Salary.PlannedCost <= plannedCostMax.Value)
            .WhereIf(staffId.HasValue, e => e.Salary.StaffId == staffId)
            .WhereIf(payStructureId.HasValue, e => e.Salary.PayStructureId == payStructureId);
    }
}
