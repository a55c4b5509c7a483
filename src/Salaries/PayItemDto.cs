/*
 * Output shape of a pay item: its id from EntityDto plus every PayItem property except the tenant,
 * audit fields and the Salary navigation.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Salaries;

public class PayItemDto : EntityDto<Guid>
{
    public string Name { get; set; }
    public decimal BaseAmount { get; set; }
    public decimal Factor { get; set; }
    public decimal Due { get; set; }
    public decimal ActualPaid { get; set; }
    public int DisplayOrder { get; set; }
    public Guid? SalaryId { get; set; }
    public Guid? PayUnitId { get; set; }
    public Guid? PayStructurePayUnitId { get; set; }
}
