/*
 * Input for creating a pay item, with the same editable fields as PayItem. Name is required by
 * data annotation, the amounts default to zero and the links are optional.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zaltavan.School.Salaries;

public class PayItemCreateDto
{
    [Required]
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
