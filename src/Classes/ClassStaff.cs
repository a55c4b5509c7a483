/*
 * Defines the tenant-scoped, fully audited record that assigns one staff member to one class, with
 * role flags, an optional subject, a description and display order. ClassStaffManager builds it
 * through the public constructor and later overwrites the same fields on update.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Classes
{
    public class ClassStaff : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }

        public virtual Guid ClassId { get; set; }

        public virtual Guid StaffId { get; set; }

        public virtual bool IsClassAdviser { get; set; }

        public virtual bool IsHeadTeacher { get; set; }

        public virtual bool IsAssistantTeacher { get; set; }

        public virtual int DisplayOrder { get; set; }

        public virtual string Description { get; set; }

        public virtual Guid? SubjectId { get; set; }

        /// <summary>
        /// Kept protected so outside code cannot create an assignment without going through the
        /// full constructor.
        /// </summary>
        protected ClassStaff()
        {
        }

        /// <summary>
        /// Passes id to the base aggregate root and sets every field except TenantId. The three
        /// role flags are independent, so any combination, including none, is accepted.
        /// </summary>
        public ClassStaff(Guid id, Guid classId, Guid staffId, bool isClassAdviser, bool isHeadTeacher, bool isAssistantTeacher,
            int displayOrder, string description, Guid? subjectId) : base(id)
        {
            ClassId = classId;
            StaffId = staffId;
            IsClassAdviser = isClassAdviser;
            IsHeadTeacher = isHeadTeacher;
            IsAssistantTeacher = isAssistantTeacher;
            DisplayOrder = displayOrder;
            Description = description;
            SubjectId = subjectId;
        }
    }
}
