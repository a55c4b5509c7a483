/*
 * Input for updating a pay unit, with the same fields as creation; an omitted PayUnitType becomes
 * Normal.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zaltavan.School.Salaries;

public class PayUnitUpdateDto
{
    [Required]
    public string Name { get; set; }
    public string Alias { get; set; }
    public string DisplayName { get; set; }
    public PayUnitType PayUnitType { get; set; }
    public Guid? PayUnitCategoryId { get; set; }
}
