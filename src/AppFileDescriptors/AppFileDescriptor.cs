/*
 * Describes a stored file by name and MIME type as a tenant-scoped, fully audited row; it holds
 * metadata only, not the file's bytes.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.AppFileDescriptors;

public class AppFileDescriptor : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Name { get; set; }

    public virtual string MimeType { get; set; }

    protected AppFileDescriptor()
    {
    }

    /// <summary>
    /// Both strings are stored as given, without checks.
    /// </summary>
    public AppFileDescriptor(Guid id, string name, string mimeType) : base(id)
    {
        Name = name;
        MimeType = mimeType;
    }
}
