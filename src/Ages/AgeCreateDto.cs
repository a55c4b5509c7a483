/*
 * Create input for Age; Name is required, and Value defaults to 0 if it is not set.
 */
using System.ComponentModel.DataAnnotations;

namespace Zaltavan.School.Ages
{
    public class AgeCreateDto
    {
        [Required]
        public string Name { get; set; }
        public int Value { get; set; }
    }
}
