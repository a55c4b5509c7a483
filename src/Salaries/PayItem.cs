/*
 * Tenant-owned entity holding a pay item's base amount, factor, due and paid amounts and display
 * order. It links through nullable ids to a salary, a pay unit and a pay structure line.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Salaries;

public class PayItem : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Name { get; set; }

    public virtual decimal BaseAmount { get; set; }

    public virtual decimal Factor { get; set; }

    public virtual decimal Due { get; set; }

    public virtual decimal ActualPaid { get; set; }

    public virtual int DisplayOrder { get; set; }

    public virtual Guid? SalaryId { get; set; }

    public virtual Guid? PayUnitId { get; set; }

    public virtual Guid? PayStructurePayUnitId { get; set; }

    public virtual Salary Salary { get; set; }

    public PayItem()
    {
    }

    /// <summary>
    /// Sets neither the tenant nor the three link ids. The amounts and display order default to
    /// zero, so a caller passing only an id and a name gets a zero-valued item.
    /// </summary>
    public PayItem(Guid id, string name, decimal baseAmount = default, decimal factor = default, decimal due = default, decimal actualPaid = default, int displayOrder = default) : base(id)
    {
        Name = name;
        BaseAmount = baseAmount;
        Factor = factor;
        Due = due;
        ActualPaid = actualPaid;
        DisplayOrder = displayOrder;
    }
}
