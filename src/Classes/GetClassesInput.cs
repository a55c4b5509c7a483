/*
 * Holds paging, sorting and filter values for listing classes, matching IClassRepository's list
 * and count parameters. IsActive is nullable, so an unset value differs from false.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Classes
{
    public class GetClassesInput : PagedAndSortedResultRequestDto
    {
        public string FilterText { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool? IsActive { get; set; }
        public int? DisplayOrderMin { get; set; }
        public int? DisplayOrderMax { get; set; }
        public Guid? ClassCategoryId { get; set; }
    }
}
