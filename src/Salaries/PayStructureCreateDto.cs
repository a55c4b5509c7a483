/*
 * Input for creating a pay structure; Name is required, while the other text fields and the order
 * are optional.
 */
using System.ComponentModel.DataAnnotations;

namespace Zaltavan.School.Salaries;

public class PayStructureCreateDto
{
    [Required]
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public string Alias { get; set; }
    public string Description { get; set; }
    public int DisplayOrder { get; set; }
}
