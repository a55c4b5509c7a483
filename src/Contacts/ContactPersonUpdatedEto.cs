/*
 * Event payload for an updated contact person, shaped like ContactPersonCreatedEto: tenant,
 * student link, phone number and SMS flag.
 */
using System;

namespace Zaltavan.School.Contacts;

public class ContactPersonUpdatedEto
{
    public Guid? TenantId { get; set; }
    public string TenantName { get; set; }
    public Guid ContactPersonId { get; set; }
    public string FullName { get; set; }
    public Guid? StudentId { get; set; }
    public bool IsSendSms { get; set; }
    public string PhoneNumber { get; set; }
}
