/*
 * Staff member entity, scoped to a tenant and fully audited. It holds personal and contact data,
 * employment dates, and optional links to an identity user and a job.
 */
using System;
using Zaltavan.School.Shared;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Staffs;

public class Staff : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Name { get; set; }

    public virtual string Surname { get; set; }

    /// <summary>
    /// Stored on its own, so nothing in this class keeps it in step with Name and Surname.
    /// </summary>
    public virtual string FullName { get; set; }

    public virtual string SerialNumber { get; set; }

    public virtual Gender Gender { get; set; }

    public virtual string PhoneNumber { get; set; }

    public virtual string IDNumber { get; set; }

    public virtual DateTime? OnboardDate { get; set; }

    public virtual DateTime? DepartureDate { get; set; }

    /// <summary>
    /// Kept separately from DepartureDate. Nothing here ties the two together, so a departure date
    /// can exist while IsQuit is false.
    /// </summary>
    public virtual bool IsQuit { get; set; }

    /// <summary>
    /// Optional links. AppUserId is resolved to an IdentityUser and JobId to a Job in
    /// StaffWithNavigationProperties.
    /// </summary>
    public virtual Guid? AppUserId { get; set; }

    public virtual Guid? JobId { get; set; }
}
