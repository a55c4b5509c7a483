/*
 * Holds a tenant-scoped, audited history entry: a leave's state, the reason for the change, when
 * it happened and an optional operator; LeaveId ties it to its Leave.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Approvals
{
    public class LeaveChange : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }

        public virtual LeaveStatus LeaveState { get; set; }

        public virtual LeaveChangeReason LeaveChangeReason { get; set; }

        public virtual DateTime ChangeTime { get; set; }

        public virtual Guid? OperatorUserId { get; set; }

        public virtual Guid LeaveId { get; set; }
    }
}
