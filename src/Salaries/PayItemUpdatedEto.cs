/*
 * Event payload for an updated pay item, with the same fields as the created event.
 */
using System;

namespace Zaltavan.School.Salaries;

public class PayItemUpdatedEto
{
    public Guid? TenantId { get; set; }
    public Guid PayItemId { get; set; }
    public decimal Due { get; set; }
    public decimal ActualPaid { get; set; }
    public Guid SalaryId { get; set; }
    public Guid? PayStructureId { get; set; }
}
