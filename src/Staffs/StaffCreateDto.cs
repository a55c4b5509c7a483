/*
 * Input for creating a staff member. It carries the entity's fields and a list of file ids.
 */
using System;
using Zaltavan.School.Shared;
using System.Collections.Generic;

namespace Zaltavan.School.Staffs;

public class StaffCreateDto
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
    /// Starts as an empty list, so a request that omits file ids reaches the service with no files
    /// rather than null.
    /// </summary>
    public List<Guid> FileIds { get; set; } = new();
}
