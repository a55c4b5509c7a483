/*
 * Carries input for creating a grade. Name is required, and an omitted ProcessSequence arrives as
 * 0.
 */
using System.ComponentModel.DataAnnotations;

namespace Zaltavan.School.SchoolGrades;

public class SchoolGradeCreateDto
{
    [Required]
    public string Name { get; set; }
    public int ProcessSequence { get; set; }
    public string Description { get; set; }
    public string Stage { get; set; }
    public string Group { get; set; }
}
