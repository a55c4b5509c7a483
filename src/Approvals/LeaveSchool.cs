/*
 * Audited, soft-deletable, tenant-scoped record of a student leaving school by graduation,
 * transfer or dropout. It carries a checkout time, an approval state and a Number drawn from the
 * per-tenant sequence that LeaveSchoolManager scans.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Approvals
{
    public class LeaveSchool : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }

        public virtual string Number { get; set; }

        public virtual LeaveSchoolType LeaveSchoolType { get; set; }

        public virtual DateTime CheckoutTime { get; set; }

        public virtual ApprovalStatus ApprovalState { get; set; }

        public virtual string Reason { get; set; }

        public virtual string Remark { get; set; }

        public virtual string CheckCode { get; set; }

        /// <summary>
        /// LeaveSchoolManager matches on this field to tell whether a student already has a
        /// leave-school record.
        /// </summary>
        public virtual Guid StudentId { get; set; }
    }
}
