/*
 * Update input for Age; Name is required, and ConcurrencyStamp feeds the parameter that
 * AgeManager.UpdateAsync accepts.
 */
using System.ComponentModel.DataAnnotations;

namespace Zaltavan.School.Ages
{
    public class AgeUpdateDto
    {
        [Required]
        public string Name { get; set; }
        public int Value { get; set; }
        public string ConcurrencyStamp { get; set; }
    }
}
