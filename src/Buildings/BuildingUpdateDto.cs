/*
 * Input for updating a building, with the same fields and rule as the create input. It has no
 * concurrency stamp.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zaltavan.School.Buildings
{
    public class BuildingUpdateDto
    {
        /// <summary>
        /// Empty strings fail validation too.
        /// </summary>
        [Required]
        public string Name { get; set; }
        public string Description { get; set; }
        public int Storey { get; set; }
        public string Location { get; set; }
        public string State { get; set; }
        public string UsageType { get; set; }
        public Guid? OUId { get; set; }
    }
}
