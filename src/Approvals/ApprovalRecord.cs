/*
 * Records one approval step as a tenant-scoped audit entry, holding free-text record and comment
 * plus links to the item under approval and to an Approver row.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Approvals
{
    public class ApprovalRecord : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }

        public virtual string Record { get; set; }

        public virtual string Comment { get; set; }

        public virtual Guid ApprovalId { get; set; }

        // The Approver row, not the user.
        public virtual Guid ApproverId { get; set; }

        /// <summary>
        /// The parameterless constructor is public, so the entity can also be built by setting its
        /// properties one by one.
        /// </summary>
        public ApprovalRecord()
        {
        }

        public ApprovalRecord(Guid id, string record, string comment, Guid approvalId) : base(id)
        {
            Record = record;
            Comment = comment;
            ApprovalId = approvalId;
        }
    }
}
