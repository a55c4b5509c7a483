/*
 * Update input for a grade; Name is required, and an omitted BeginTime or EndTime binds as
 * DateTime.MinValue.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zaltavan.School.Grades
{
    public class GradeUpdateDto
    {
        [Required]
        public string Name { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
        public string DisplayName { get; set; }
    }
}
