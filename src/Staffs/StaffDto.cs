/*
 * Staff data returned by the staff service, keyed by Guid. It includes the concurrency stamp for
 * later updates.
 */
using System;
using Zaltavan.School.Shared;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Staffs;

public class StaffDto : EntityDto<Guid>
{
    public string Name { get; set; }
    public string Surname { get; set; }
    public string FullName { get; set; }
    public string SerialNumber { get; set; }
    public Gender Gender { get; set; }
    public string PhoneNumber { get; set; }
    public string IDNumber { get; set; }
    public DateTime? OnboardDate { get; set; }
    public DateTime? DepartureDate { get; set; }
    public bool IsQuit { get; set; }
    public Guid? AppUserId { get; set; }
    public Guid? JobId { get; set; }
    /// <summary>
    /// Sent back in StaffUpdateDto so an update can be checked against the stored row's stamp.
    /// </summary>
    public string ConcurrencyStamp { get; set; }
}
