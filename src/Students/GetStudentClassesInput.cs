/*
 * Paged, sorted query for student class enrolments. The fields line up with the first fourteen
 * filters of IStudentClassRepository. The Min and Max pairs give ranges for check-in date,
 * check-out date and display order, and IsMajor and IsActive are nullable so a caller can leave
 * them out.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Students;

public class GetStudentClassesInput : PagedAndSortedResultRequestDto
{
    public string FilterText { get; set; }
    public Guid? StudentId { get; set; }
    public Guid? ClassId { get; set; }
    public bool? IsMajor { get; set; }
    public DateTime? CheckInDateMin { get; set; }
    public DateTime? CheckInDateMax { get; set; }
    public string CheckInReason { get; set; }
    public DateTime? CheckOutDateMin { get; set; }
    public DateTime? CheckOutDateMax { get; set; }
    public string CheckOutReason { get; set; }
    public string Description { get; set; }
    public bool? IsActive { get; set; }
    public int? DisplayOrderMin { get; set; }
    public int? DisplayOrderMax { get; set; }
}
