/*
 * One student's enrolment in one class: when they checked in and out and why, whether it is their
 * major class, whether it is active, and a display order. Stored per tenant with full audit
 * fields. StudentManager creates, inserts and cancels these rows.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Students;

public class StudentClass : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual Guid StudentId { get; set; }

    public virtual Guid ClassId { get; set; }

    public virtual bool IsMajor { get; set; }

    public virtual DateTime CheckInDate { get; set; }

    public virtual string CheckInReason { get; set; }

    /// <summary>
    /// StudentManager.SetClassesAsync sets this to the current clock time when the enrolment is
    /// cancelled.
    /// </summary>
    public virtual DateTime? CheckOutDate { get; set; }

    public virtual string CheckOutReason { get; set; }

    public virtual string Description { get; set; }

    /// <summary>
    /// StudentManager.IsInClassAsync counts only active rows as membership. SetClassesAsync sets
    /// this to true for assigned enrolments and false for cancelled ones.
    /// </summary>
    public virtual bool IsActive { get; set; }

    public virtual int DisplayOrder { get; set; }

    /// <summary>
    /// Leaves every property at its default.
    /// </summary>
    public StudentClass()
    {
    }

    /// <summary>
    /// checkInDate comes after the reasons, description, active flag and display order.
    /// checkOutDate defaults to null, which leaves the enrolment without a check-out.
    /// </summary>
    public StudentClass(Guid id, Guid studentId, Guid classId, bool isMajor, string checkInReason, string checkOutReason, string description,
        bool isActive, int displayOrder, DateTime checkInDate, DateTime? checkOutDate = null) : base(id)
    {
        StudentId = studentId;
        ClassId = classId;
        IsMajor = isMajor;
        CheckInReason = checkInReason;
        CheckOutReason = checkOutReason;
        Description = description;
        IsActive = isActive;
        DisplayOrder = displayOrder;
        CheckInDate = checkInDate;
        CheckOutDate = checkOutDate;
    }
}
