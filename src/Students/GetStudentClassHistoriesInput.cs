/*
 * Paged, sorted query for class-change history records; the fields match the filters of
 * IStudentClassHistoryRepository, and ChangedTimeMin and ChangedTimeMax give a range for the
 * change time.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Students;

public class GetStudentClassHistoriesInput : PagedAndSortedResultRequestDto
{
    public string FilterText { get; set; }
    public Guid? StudentId { get; set; }
    public Guid? ClassId { get; set; }
    public string Reason { get; set; }
    public DateTime? ChangedTimeMin { get; set; }
    public DateTime? ChangedTimeMax { get; set; }
    public StudentClassChangeType? ChangeType { get; set; }
}
