/*
 * Defines a tenant-scoped, fully audited contact person, typed by ContactPersonType, with a phone
 * number, a primary flag and display order.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Contacts;

public class ContactPerson : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Name { get; set; }

    public virtual string Surname { get; set; }

    /// <summary>
    /// Stored as its own value; nothing here builds it from Name and Surname.
    /// </summary>
    public virtual string FullName { get; set; }

    public virtual ContactPersonType ContactPersonType { get; set; }

    public virtual string PhoneNumber { get; set; }

    public virtual string Description { get; set; }

    public virtual bool IsPrimary { get; set; }

    public virtual int DisplayOrder { get; set; }

    /// <summary>
    /// Optional key of a Student, which ContactPersonWithNavigationProperties resolves.
    /// </summary>
    public virtual Guid? StudentId { get; set; }
}
