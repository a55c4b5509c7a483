/*
 * Tenant-scoped, soft-deletable school grade covering a BeginTime to EndTime span; GradeManager
 * takes a grade as current when that span contains the clock time.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Grades
{
    public class Grade : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }

        public virtual string Name { get; set; }

        public virtual string Code { get; set; }

        public virtual string Description { get; set; }

        /// <summary>
        /// GradeManager includes both ends of the span and orders by this value when spans overlap.
        /// </summary>
        public virtual DateTime BeginTime { get; set; }

        public virtual DateTime EndTime { get; set; }

        public virtual string DisplayName { get; set; }
    }
}
