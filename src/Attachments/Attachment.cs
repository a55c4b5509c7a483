/*
 * Audited, soft-deletable, tenant-scoped link from a stored file to any entity. The entity is
 * identified by the string EntityType together with the Guid EntityId, and Group and DisplayOrder
 * distinguish and order the several files one entity may have. AttachmentManager builds instances
 * through the public constructor and changes them through the setters.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Attachments
{
    public class Attachment : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }

        public virtual string Name { get; set; }

        public virtual string Description { get; set; }

        public virtual string EntityType { get; set; }

        public virtual Guid EntityId { get; set; }

        public virtual string Group { get; set; }

        public virtual Guid FileId { get; set; }

        public virtual string MimeType { get; set; }

        public virtual int DisplayOrder { get; set; }

        /// <summary>
        /// Parameterless constructor that lets the ORM create instances when loading rows. It is
        /// protected, so application code goes through the other constructor.
        /// </summary>
        protected Attachment()
        {
        }

        /// <summary>
        /// Sets every descriptive field but leaves TenantId unassigned. The id comes from the
        /// caller, and AttachmentManager supplies one from GuidGenerator.Create().
        /// </summary>
        public Attachment(Guid id, string name, string description, string entityType, Guid entityId, string group, Guid fileId, string mimeType, int displayOrder) : base(id)
        {
            Name = name;
            Description = description;
            EntityType = entityType;
            EntityId = entityId;
            Group = group;
            FileId = fileId;
            MimeType = mimeType;
            DisplayOrder = displayOrder;
        }
    }
}
