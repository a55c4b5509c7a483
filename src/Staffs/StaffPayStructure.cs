/*
 * Links a staff member to a pay structure for a begin to end period. It tracks the estimated,
 * current and actual costs, payment status and time, the salary date, and a flag on the current
 * cost.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Staffs;

public class StaffPayStructure : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual Guid StaffId { get; set; }

    public virtual Guid PayStructureId { get; set; }

    public virtual DateTime BeginDate { get; set; }

    public virtual DateTime EndDate { get; set; }

    public virtual decimal EstimatedCost { get; set; }

    public virtual bool IsPaid { get; set; }

    public virtual decimal ActualCost { get; set; }

    public virtual decimal CurrentCost { get; set; }

    /// <summary>
    /// Flag kept beside CurrentCost. This class sets it but does not act on it.
    /// </summary>
    public virtual bool LockCurrentCost { get; set; }

    /// <summary>
    /// PaidTime and SalaryDate are nullable; the constructor stores them unchanged, and nothing
    /// here ties PaidTime to IsPaid.
    /// </summary>
    public virtual DateTime? PaidTime { get; set; }

    public virtual DateTime? SalaryDate { get; set; }

    /// <summary>
    /// Leaves every property at its default value.
    /// </summary>
    public StaffPayStructure()
    {
    }

    /// <summary>
    /// Passes the id to the base and sets every field except TenantId, which stays null unless set
    /// afterwards.
    /// </summary>
    public StaffPayStructure(Guid id, Guid staffId, Guid payStructureId, DateTime beginDate, DateTime endDate, decimal estimatedCost, bool isPaid, decimal actualCost,
        decimal currentCost, bool lockCurrentCost, DateTime? paidTime, DateTime? salaryDate) : base(id)
    {
        StaffId = staffId;
        PayStructureId = payStructureId;
        BeginDate = beginDate;
        EndDate = endDate;
        EstimatedCost = estimatedCost;
        IsPaid = isPaid;
        ActualCost = actualCost;
        CurrentCost = currentCost;
        LockCurrentCost = lockCurrentCost;
        PaidTime = paidTime;
        SalaryDate = salaryDate;
    }
}
