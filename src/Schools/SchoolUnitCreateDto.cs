/*
 * Carries input for a new school unit; only Name is required.
 */
using System.ComponentModel.DataAnnotations;

namespace Zaltavan.School.Schools;

public class SchoolUnitCreateDto
{
    [Required]
    public string Name { get; set; }
    public string FullName { get; set; }
    public string Description { get; set; }
    public int DisplayOrder { get; set; }
}
