/*
 * Record of one change to a student's class membership: which student, which class, when, why and
 * what kind of change. It is kept per tenant with full audit fields.
 * StudentManager.SetClassesAsync adds one Enroll record each time it inserts a new enrolment.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Students;

public class StudentClassHistory : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual Guid StudentId { get; set; }

    public virtual Guid ClassId { get; set; }

    public virtual string Reason { get; set; }

    /// <summary>
    /// SetClassesAsync copies the enrolment's check-in date here, not the time the record is
    /// written.
    /// </summary>
    public virtual DateTime ChangedTime { get; set; }

    public virtual StudentClassChangeType ChangeType { get; set; }

    public StudentClassHistory()
    {
    }

    public StudentClassHistory(Guid id, Guid studentId, Guid classId, string reason, DateTime changedTime, StudentClassChangeType changeType) : base(id)
    {
        StudentId = studentId;
        ClassId = classId;
        Reason = reason;
        ChangedTime = changedTime;
        ChangeType = changeType;
    }
}
