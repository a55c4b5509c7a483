/*
 * Output form of a class-change history record, with display names for the student and the class
 * added next to their ids.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Students;

public class StudentClassHistoryDto : EntityDto<Guid>
{
    public Guid StudentId { get; set; }
    public Guid ClassId { get; set; }
    public string Reason { get; set; }
    public DateTime ChangedTime { get; set; }
    public StudentClassChangeType ChangeType { get; set; }
    public string StudentName { get; set; }
    public string ClassName { get; set; }
}
