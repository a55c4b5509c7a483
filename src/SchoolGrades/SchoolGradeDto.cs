/*
 * Returns a grade to clients together with its ConcurrencyStamp, which an update can send back
 * through SchoolGradeUpdateDto.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.SchoolGrades;

public class SchoolGradeDto : EntityDto<Guid>
{
    public string Name { get; set; }
    public int ProcessSequence { get; set; }
    public string Description { get; set; }
    public string Stage { get; set; }
    public string Group { get; set; }
    public string ConcurrencyStamp { get; set; }
}
