/*
 * Flat student row for spreadsheets: names, phone, serial and ID numbers, gender, check-in and
 * check-out dates, status, nationality, active flag, residence, remark, birthday and both
 * appraisals. It holds no ids of related records.
 */
using System;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Students;

public class StudentExcelDto
{
    public string Name { get; set; }
    public string Surname { get; set; }
    public string FullName { get; set; }
    public string PhoneNumber { get; set; }
    public string SerialNumber { get; set; }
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
    public string ProfessionalCourseAppraisal { get; set; }
    public string LiteracyCourseAppraisal { get; set; }
}
