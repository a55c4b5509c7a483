/*
 * Carries input for creating a class category; only Name is marked required for validation.
 */
using System.ComponentModel.DataAnnotations;

namespace Zaltavan.School.Classes;

public class ClassCategoryCreateDto
{
    [Required]
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public string Description { get; set; }
    public int DisplayOrder { get; set; }
}
