/*
 * Holds a tenant-scoped, audited leave request: number, type, planned begin and end, optional
 * closing time, duration, reason, leave and approval states, and applicant. No constructor is
 * declared, so rows are built by setting properties.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Approvals
{
    public class Leave : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }

        public virtual string Number { get; set; }

        public virtual LeaveType LeaveType { get; set; }

        public virtual DateTime BeginTime { get; set; }

        public virtual DateTime EndTime { get; set; }

        public virtual DateTime? ClosedTime { get; set; }

        public virtual double Duration { get; set; }

        public virtual string Reason { get; set; }

        public virtual LeaveStatus LeaveState { get; set; }

        public virtual ApprovalStatus ApprovalState { get; set; }

        public virtual Guid ApplicantId { get; set; }
    }
}
