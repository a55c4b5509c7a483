/*
 * Paged, sorted query input for staff lists. It carries text filters, gender, onboarding and
 * departure date ranges, and optional linked user and job ids.
 */
using System;
using Zaltavan.School.Shared;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Staffs;

public class GetStaffsInput : PagedAndSortedResultRequestDto
{
    public string FilterText { get; set; }
    public string Name { get; set; }
    public string Surname { get; set; }
    public string FullName { get; set; }
    public string SerialNumber { get; set; }
    /// <summary>
    /// Nullable here, while Staff.Gender is not, so the filter can be left unset.
    /// </summary>
    public Gender? Gender { get; set; }
    public string PhoneNumber { get; set; }
    public string IDNumber { get; set; }
    public DateTime? OnboardDateMin { get; set; }
    public DateTime? OnboardDateMax { get; set; }
    public DateTime? DepartureDateMin { get; set; }
    public DateTime? DepartureDateMax { get; set; }
    public Guid? AppUserId { get; set; }
    public Guid? JobId { get; set; }
}
