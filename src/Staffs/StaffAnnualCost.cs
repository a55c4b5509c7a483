/*
 * Cost totals of one staff member for one fiscal year, scoped to a tenant and fully audited.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Staffs;

public class StaffAnnualCost : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual Guid StaffId { get; set; }

    public virtual Guid FiscalYearId { get; set; }

    /// <summary>
    /// Fiscal year name, code and dates are copied onto the row rather than read through
    /// FiscalYearId.
    /// </summary>
    public virtual string FiscalYearName { get; set; }

    public virtual string FiscalYearCode { get; set; }

    public virtual DateTime StartDate { get; set; }

    public virtual DateTime EndDate { get; set; }

    public virtual int CalendarYear { get; set; }

    /// <summary>
    /// Estimated, current and actual amounts are held side by side; SyncCostResultDto returns the
    /// current and actual ones.
    /// </summary>
    public virtual decimal EstimatedCost { get; set; }

    public virtual decimal CurrentCost { get; set; }

    public virtual decimal ActualCost { get; set; }
}
