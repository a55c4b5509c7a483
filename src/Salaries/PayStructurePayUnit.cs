/*
 * Tenant-owned entity for one line of a pay structure: a pay unit with a base amount, a factor, a
 * display order and four flags. PayStructureManager sums BaseAmount times Factor over a
 * structure's lines that are neither deductions nor marked NotIncludedInTotal.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Salaries;

public class PayStructurePayUnit : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual Guid PayStructureId { get; set; }

    public virtual Guid PayUnitId { get; set; }

    public virtual decimal BaseAmount { get; set; }

    public virtual decimal Factor { get; set; }

    public virtual bool IsAutomaticallyCalculateEnabled { get; set; }

    public virtual int DisplayOrder { get; set; }

    /// <summary>
    /// Lines with this flag set are left out of the structure total.
    /// </summary>
    public virtual bool IsDeduction { get; set; }

    public virtual bool KeepDueSameAsActual { get; set; }

    /// <summary>
    /// Also excluded from the total. For example, base 1000 at factor 1.5 adds 1500 to the total
    /// only when both this flag and IsDeduction are false.
    /// </summary>
    public virtual bool NotIncludedInTotal { get; set; }

    public PayStructurePayUnit()
    {
    }

    public PayStructurePayUnit(Guid id, Guid payStructureId, Guid payUnitId, decimal baseAmount, decimal factor, bool isAutomaticallyCalculateEnabled,
        int displayOrder, bool isDeduction, bool keepDueSameAsActual, bool notIncludedInTotal) : base(id)
    {
        PayStructureId = payStructureId;
        PayUnitId = payUnitId;
        BaseAmount = baseAmount;
        Factor = factor;
        IsAutomaticallyCalculateEnabled = isAutomaticallyCalculateEnabled;
        DisplayOrder = displayOrder;
        IsDeduction = isDeduction;
        KeepDueSameAsActual = keepDueSameAsActual;
        NotIncludedInTotal = notIncludedInTotal;
    }
}
