/*
 * Input for updating a student. It holds the same editable fields as StudentCreateDto, with
 * registered residence and remark capped through StudentConsts. It also carries lists of class ids
 * to assign and to cancel, flags for re-creating the login user and re-sending the registration
 * SMS, and the concurrency stamp last read through StudentDto.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Students;

public class StudentUpdateDto
{
    public string Name { get; set; }
    public string Surname { get; set; }
    public string FullName { get; set; }
    public string SerialNumber { get; set; }
    public string PhoneNumber { get; set; }
    public string IDNumber { get; set; }
    public Gender Gender { get; set; }
    public DateTime? CheckInDate { get; set; }
    public DateTime? CheckOutDate { get; set; }
    public StudentStatus State { get; set; }
    public string Nationality { get; set; }
    public bool IsActive { get; set; }
    [StringLength(StudentConsts.RegisteredResidenceMaxLength)]
    public string RegisteredResidence { get; set; }
    [StringLength(StudentConsts.RemarkMaxLength)]
    public string Remark { get; set; }
    public DateTime? Birthday { get; set; }
    public Guid? AppUserId { get; set; }
    public Guid? BunkId { get; set; }
    public Guid? DormitoryRoomId { get; set; }
    public Guid? TermId { get; set; }
    public Guid? GradeId { get; set; }
    public Guid? ClassId { get; set; }
    public Guid? SchoolUnitId { get; set; }
    public string ProfessionalCourseAppraisal { get; set; }
    public string LiteracyCourseAppraisal { get; set; }
    public int ProcessState { get; set; }
    public Guid? ContactWayId { get; set; }
    public Guid? AgeId { get; set; }
    public Guid? SchoolGradeId { get; set; }
    public List<Guid> FileIds { get; set; } = new();
    /// <summary>
    /// Unlike FileIds, these two lists have no initializer, so they are null unless the caller sets
    /// them.
    /// </summary>
    public List<Guid> AssignedClassIds { get; set; }
    public List<Guid> CancelledClassIds { get; set; }
    public bool IsReCreateUser { get; set; }
    public bool IsReSendRegistrationSms { get; set; }
    /// <summary>
    /// Sent back from StudentDto for the optimistic concurrency check that ABP aggregate roots
    /// support.
    /// </summary>
    public string ConcurrencyStamp { get; set; }
}
