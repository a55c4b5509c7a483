/*
 * Input for creating a term. Only Name is marked [Required], so the other strings may be null, and
 * Period and DisplayOrder are 0 when omitted.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zaltavan.School.Terms;

public class TermCreateDto
{
    [Required]
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public string Description { get; set; }
    public string Code { get; set; }
    public int Period { get; set; }
    public string TermType { get; set; }
    public int DisplayOrder { get; set; }
    public Guid? TermMeasureUnitId { get; set; }
}
