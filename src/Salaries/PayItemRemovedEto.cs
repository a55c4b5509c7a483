/*
 * Event payload for a removed pay item; unlike the created and updated events it carries no
 * amounts.
 */
using System;

namespace Zaltavan.School.Salaries;

public class PayItemRemovedEto
{
    public Guid? TenantId { get; set; }
    public Guid PayItemId { get; set; }
    public Guid SalaryId { get; set; }
    public Guid? PayStructureId { get; set; }
}
