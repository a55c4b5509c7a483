/*
 * Query for a building list: the paging and sorting from the base class, plus per-field filters.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Buildings
{
    public class GetBuildingsInput : PagedAndSortedResultRequestDto
    {
        public string FilterText { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// StoreyMin and StoreyMax form a range, and either can be left null.
        /// </summary>
        public int? StoreyMin { get; set; }
        public int? StoreyMax { get; set; }
        public string Location { get; set; }
        public string State { get; set; }
        public string UsageType { get; set; }
        public Guid? OUId { get; set; }
    }
}
