/*
 * Repository contract for salaries. It adds a query for one salary with its linked records, plus
 * list and count queries over nearly every Salary column. The list and the count take identical
 * filter parameters, and only the list takes sorting and paging, so a page and its total are built
 * from one set of arguments.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Salaries;

public interface ISalaryRepository : IRepository<Salary, Guid>
{
    Task<SalaryWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

    /// <summary>
    /// Each decimal and DateTime column is filtered through a Min/Max pair. Name, display name,
    /// description, comment, serial number, payment method, staff and pay structure each take a
    /// single value. Every filter defaults to null, and paging defaults to skip 0 and take
    /// int.MaxValue.
    /// </summary>
    Task<List<SalaryWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string name = null, string displayName = null, DateTime? dateMin = null, DateTime? dateMax = null, string description = null,
        decimal? salaryBeforeTaxMin = null, decimal? salaryBeforeTaxMax = null, decimal? individualIncomeTaxMin = null, decimal? individualIncomeTaxMax = null,
        decimal? otherDeductedMin = null, decimal? otherDeductedMax = null, decimal? actualPaidMin = null, decimal? actualPaidMax = null, Guid? paymentMethodId = null,
        decimal? attendanceDueDaysMin = null, decimal? attendanceDueDaysMax = null, decimal? attendanceDaysMin = null, decimal? attendanceDaysMax = null,
        decimal? positionAttendanceDueDaysMin = null, decimal? positionAttendanceDueDaysMax = null, decimal? positionAttendanceDaysMin = null, decimal? positionAttendanceDaysMax = null,
        string serialNumber = null, DateTime? salaryDateMin = null, DateTime? salaryDateMax = null, string comment = null, decimal? plannedCostMin = null, decimal? plannedCostMax = null,
        Guid? staffId = null, Guid? payStructureId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

    /// <summary>
    /// Any filter added to or removed from the list query has to change here as well, or counts
    /// will stop matching the pages.
    /// </summary>
    Task<long> GetCountAsync(string filterText = null, string name = null, string displayName = null, DateTime? dateMin = null, DateTime? dateMax = null, string description = null,
        decimal? salaryBeforeTaxMin = null, decimal? salaryBeforeTaxMax = null, decimal? individualIncomeTaxMin = null, decimal? individualIncomeTaxMax = null,
        decimal? otherDeductedMin = null, decimal? otherDeductedMax = null, decimal? actualPaidMin = null, decimal? actualPaidMax = null, Guid? paymentMethodId = null,
        decimal? attendanceDueDaysMin = null, decimal? attendanceDueDaysMax = null, decimal? attendanceDaysMin = null, decimal? attendanceDaysMax = null,
        decimal? positionAttendanceDueDaysMin = null, decimal? positionAttendanceDueDaysMax = null, decimal? positionAttendanceDaysMin = null, decimal? positionAttendanceDaysMax = null,
        string serialNumber = null, DateTime? salaryDateMin = null, DateTime? salaryDateMax = null, string comment = null, decimal? plannedCostMin = null, decimal? plannedCostMax = null,
        Guid? staffId = null, Guid? payStructureId = null);
}
