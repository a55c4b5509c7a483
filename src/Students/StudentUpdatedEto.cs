/*
 * Carries a student's id, full name and phone number, with tenant id and name and an SMS flag.
 */
using System;

namespace Zaltavan.School.Students;

public class StudentUpdatedEto
{
    public Guid? TenantId { get; set; }
    public string TenantName { get; set; }
    public Guid StudentId { get; set; }
    public string FullName { get; set; }
    public bool IsSendSms { get; set; }
    public string PhoneNumber { get; set; }
}
