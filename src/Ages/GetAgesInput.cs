/*
 * Filter for listing or bulk-deleting Ages; its fields mirror IAgeRepository's filters, and the
 * base class adds sorting and paging.
 */
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Ages
{
    public class GetAgesInput : PagedAndSortedResultRequestDto
    {
        public string FilterText { get; set; }
        public string Name { get; set; }
        public int? ValueMin { get; set; }
        public int? ValueMax { get; set; }
    }
}
