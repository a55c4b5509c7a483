/*
 * Carries replacement values for a class. Name must be supplied, IsActive falls back to false when
 * omitted, and a null ClassCategoryId means no category.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zaltavan.School.Classes
{
    public class ClassUpdateDto
    {
        [Required]
        public string Name { get; set; }
        public string Code { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public int DisplayOrder { get; set; }
        public Guid? ClassCategoryId { get; set; }
    }
}
