/*
 * Create input for a follow-up way; validation requires only Name, and an omitted DisplayOrder
 * binds as zero.
 */
using System.ComponentModel.DataAnnotations;

namespace Zaltavan.School.Follows;

public class FollowUpWayCreateDto
{
    [Required]
    public string Name { get; set; }
    public string Description { get; set; }
    public int DisplayOrder { get; set; }
}
