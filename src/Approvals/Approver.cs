/*
 * Ties one approving user to one item under approval as a tenant-scoped, audited row. It also
 * holds the kind of item, the approval state, and a free-text comment and record. Repository
 * queries pair it with the user's IdentityUser.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Approvals
{
    public class Approver : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }

        public virtual ApprovalType ApprovalType { get; set; }

        public virtual ApprovalStatus ApprovalState { get; set; }

        public virtual string ApprovalComment { get; set; }

        /// <summary>
        /// A plain string, not a link to an ApprovalRecord entity.
        /// </summary>
        public virtual string ApprovalRecord { get; set; }

        // The leave or leave-school record being approved.
        public virtual Guid ApprovalId { get; set; }

        // The approving user.
        public virtual Guid ApproverId { get; set; }

        public Approver()
        {
        }

        /// <summary>
        /// Sets every field except TenantId, which stays null unless something assigns it.
        /// </summary>
        public Approver(Guid id, ApprovalType approvalType, ApprovalStatus approvalState, string approvalComment, string approvalRecord, Guid approvalId, Guid approverId) : base(id)
        {
            ApprovalType = approvalType;
            ApprovalState = approvalState;
            ApprovalComment = approvalComment;
            ApprovalRecord = approvalRecord;
            ApprovalId = approvalId;
            ApproverId = approverId;
        }
    }
}
