/*
 * Update input with the same fields as the create input. Name stays [Required], so it must be sent
 * again.
 */
using System.ComponentModel.DataAnnotations;

namespace Zaltavan.School.Terms;

public class TermMeasureUnitUpdateDto
{
    [Required]
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public string Description { get; set; }
    public int DisplayOrder { get; set; }
}
