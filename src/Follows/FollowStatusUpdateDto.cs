/*
 * Update input with the same fields and Name validation as the create input.
 */
using System.ComponentModel.DataAnnotations;

namespace Zaltavan.School.Follows;

public class FollowStatusUpdateDto
{
    [Required]
    public string Name { get; set; }
    public bool IsPreSelected { get; set; }
    public int DisplayOrder { get; set; }
}
