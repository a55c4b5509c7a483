/*
 * Paged, sorted query for grades whose fields match IGradeRepository's filters one-to-one.
 * BeginTime and EndTime each get their own Min/Max pair, so a caller can bound when grades start
 * and when they end independently.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Grades
{
    public class GetGradesInput : PagedAndSortedResultRequestDto
    {
        public string FilterText { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public DateTime? BeginTimeMin { get; set; }
        public DateTime? BeginTimeMax { get; set; }
        public DateTime? EndTimeMin { get; set; }
        public DateTime? EndTimeMax { get; set; }
        public string DisplayName { get; set; }
    }
}
