/*
 * Tenant-owned entity for one salary record. It holds pay before tax, income tax, other
 * deductions, amount paid, planned cost, attendance figures and a serial number, with optional
 * links to staff, a pay structure and a payment method. It declares no constructor, so every
 * property is set after creation.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Salaries;

public class Salary : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Name { get; set; }

    public virtual string DisplayName { get; set; }

    public virtual DateTime? Date { get; set; }

    public virtual string Description { get; set; }

    public virtual decimal SalaryBeforeTax { get; set; }

    public virtual decimal IndividualIncomeTax { get; set; }

    public virtual decimal OtherDeducted { get; set; }

    public virtual decimal ActualPaid { get; set; }

    public virtual Guid? PaymentMethodId { get; set; }

    public virtual decimal? AttendanceDueDays { get; set; }

    public virtual decimal? AttendanceDays { get; set; }

    public virtual decimal? PositionAttendanceDueDays { get; set; }

    public virtual decimal? PositionAttendanceDays { get; set; }

    /// <summary>
    /// SalaryManager reads these numbers across the tenant's salaries with query filters turned
    /// off, so soft-deleted salaries still count when the next number is chosen.
    /// </summary>
    public virtual string SerialNumber { get; set; }

    public virtual DateTime? SalaryDate { get; set; }

    public virtual string Comment { get; set; }

    public virtual decimal PlannedCost { get; set; }

    public virtual Guid? StaffId { get; set; }

    public virtual Guid? PayStructureId { get; set; }
}
