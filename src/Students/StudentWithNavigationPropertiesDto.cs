/*
 * Bundles a student DTO with related term, grade, class, school-unit and user DTOs and several
 * extra views of the student (points, classes, room and bunk, contacts, referrals, leave). All
 * members are plain settable properties with no defaults, so the lists and every nested DTO are
 * null until assigned and PointsBalance is 0.
 */
using System.Collections.Generic;
using Volo.Abp.Identity;
using Zaltavan.School.Approvals;
using Zaltavan.School.Classes;
using Zaltavan.School.Contacts;
using Zaltavan.School.Grades;
using Zaltavan.School.Referrals;
using Zaltavan.School.Schools;
using Zaltavan.School.Terms;

namespace Zaltavan.School.Students;

public class StudentWithNavigationPropertiesDto
{
    public StudentDto Student { get; set; }
    public TermDto Term { get; set; }
    public GradeDto Grade { get; set; }
    public ClassDto Class { get; set; }
    public SchoolUnitDto SchoolUnit { get; set; }
    public IdentityUserDto AppUser { get; set; }
    public int PointsBalance { get; set; }
    public List<StudentClassDto> StudentClasses { get; set; }
    /// <summary>
    /// Nothing here keeps this string in step with StudentClasses; each is set on its own.
    /// </summary>
    public string StudentClassesString { get; set; }
    public string RoomName { get; set; }
    public string BunkName { get; set; }
    public List<ContactPersonWithNavigationPropertiesDto> ContactPersons { get; set; }
    public List<ReferralWithNavigationPropertiesDto> Referrals { get; set; }
    public LeaveDto ActiveLeave { get; set; }
    public LeaveSchoolDto LeaveSchool { get; set; }
}
