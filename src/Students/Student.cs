/*
 * Student aggregate root. It is kept per tenant through IMultiTenant's TenantId and has the full
 * audit fields of its ABP base. Links to the login user, dormitory bunk and room, term, grade,
 * class, school unit, contact way, age and school grade are held as nullable ids, not as
 * navigation properties. StudentWithNavigationProperties pairs the entity with those related
 * records.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Students
{
    public class Student : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }
        public virtual string Name { get; set; }
        public virtual string Surname { get; set; }
        public virtual string FullName { get; set; }
        /// <summary>
        /// StudentManager.GetNewSerialNumberAsync builds values for this field and matches existing
        /// ones by prefix and length.
        /// </summary>
        public virtual string SerialNumber { get; set; }
        public virtual string PhoneNumber { get; set; }
        public virtual string IDNumber { get; set; }
        /// <summary>
        /// GetNewSerialNumberAsync turns this into the serial number's gender digit by taking its
        /// integer value plus one.
        /// </summary>
        public virtual Gender Gender { get; set; }
        public virtual DateTime? CheckInDate { get; set; }
        public virtual DateTime? CheckOutDate { get; set; }
        public virtual StudentStatus State { get; set; }
        public virtual string Nationality { get; set; }
        public virtual bool IsActive { get; set; }
        public virtual string RegisteredResidence { get; set; }
        public virtual string Remark { get; set; }
        public virtual DateTime? Birthday { get; set; }
        public virtual string AttendingSchool { get; set; }
        /// <summary>
        /// StudentManager finds a student's leaves and the student to update by matching this id.
        /// </summary>
        public virtual Guid? AppUserId { get; set; }
        public virtual Guid? BunkId { get; set; }
        public virtual Guid? DormitoryRoomId { get; set; }
        public virtual Guid? TermId { get; set; }
        public virtual Guid? GradeId { get; set; }
        /// <summary>
        /// StudentManager.GetStudentClassAsync marks a new enrolment as major when its class equals
        /// this id.
        /// </summary>
        public virtual Guid? ClassId { get; set; }
        public virtual Guid? SchoolUnitId { get; set; }
        public virtual string ProfessionalCourseAppraisal { get; set; }
        public virtual string LiteracyCourseAppraisal { get; set; }
        /// <summary>
        /// Non-nullable here, while the list filter takes it as int?.
        /// </summary>
        public virtual int ProcessState { get; set; }
        public virtual Guid? ContactWayId { get; set; }
        public virtual Guid? AgeId { get; set; }
        public virtual Guid? SchoolGradeId { get; set; }
    }
}
