/*
 * Defines a tenant-scoped, fully audited comment with a title and content.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Comments
{
    public class Comment : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }

        public virtual string Title { get; set; }

        public virtual string Content { get; set; }

        /// <summary>
        /// ParentId and FollowId are optional keys. CommentWithNavigationProperties resolves
        /// FollowId to a Follow.
        /// </summary>
        public virtual Guid? ParentId { get; set; }

        public virtual Guid? FollowId { get; set; }
    }
}
