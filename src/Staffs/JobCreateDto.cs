/*
 * Input for creating a job; only Name is required.
 */
using System.ComponentModel.DataAnnotations;

namespace Zaltavan.School.Staffs;

public class JobCreateDto
{
    [Required]
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public string Description { get; set; }
    public int DisplayOrder { get; set; }
}
