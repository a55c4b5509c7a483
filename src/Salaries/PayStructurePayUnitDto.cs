/*
 * Output of a pay structure line: its id plus all PayStructurePayUnit properties except the tenant
 * and audit fields. IsDeduction and NotIncludedInTotal show whether the line counts toward the
 * structure total.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Salaries;

public class PayStructurePayUnitDto : EntityDto<Guid>
{
    public Guid PayStructureId { get; set; }
    public Guid PayUnitId { get; set; }
    public decimal BaseAmount { get; set; }
    public decimal Factor { get; set; }
    public bool IsAutomaticallyCalculateEnabled { get; set; }
    public int DisplayOrder { get; set; }
    public bool IsDeduction { get; set; }
    public bool KeepDueSameAsActual { get; set; }
    public bool NotIncludedInTotal { get; set; }
}
