/*
 * Output form of a student. It holds the entity's fields, including AttendingSchool, plus a points
 * balance and the concurrency stamp. All related records are given as ids only;
 * StudentWithNavigationPropertiesDto is the form used when related records are wanted.
 */
using System;
using Volo.Abp.Application.Dtos;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Students
{
    public class StudentDto : EntityDto<Guid>
    {
        public string FullName { get; set; }
        public Guid? AppUserId { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string SerialNumber { get; set; }
        public string PhoneNumber { get; set; }
        public string IDNumber { get; set; }
        public Gender Gender { get; set; }
        public DateTime? CheckInDate { get; set; }
        public DateTime? CheckOutDate { get; set; }
        public StudentStatus State { get; set; }
        public string Nationality { get; set; }
        public bool IsActive { get; set; }
        public string RegisteredResidence { get; set; }
        public string Remark { get; set; }
        public DateTime? Birthday { get; set; }
        public string AttendingSchool { get; set; }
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
        /// <summary>
        /// Student has no field with this name.
        /// </summary>
        public int PointsBalance { get; set; }
        /// <summary>
        /// The stamp ABP aggregate roots carry for optimistic concurrency. StudentUpdateDto has the
        /// same field so that an update can send it back.
        /// </summary>
        public string ConcurrencyStamp { get; set; }
    }
}
