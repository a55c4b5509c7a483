/*
 * Input for creating a class-change history record, matching the entity's editable fields.
 */
using System;

namespace Zaltavan.School.Students;

public class StudentClassHistoryCreateDto
{
    public Guid StudentId { get; set; }
    public Guid ClassId { get; set; }
    public string Reason { get; set; }
    public DateTime ChangedTime { get; set; }
    public StudentClassChangeType ChangeType { get; set; }
}
