/*
 * Carries input for creating a contact person; FullName and PhoneNumber are required, while Name
 * and Surname are not.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zaltavan.School.Contacts;

public class ContactPersonCreateDto
{
    public string Name { get; set; }
    public string Surname { get; set; }
    [Required]
    public string FullName { get; set; }
    public ContactPersonType ContactPersonType { get; set; }
    [Required]
    public string PhoneNumber { get; set; }
    public string Description { get; set; }
    public bool IsPrimary { get; set; }
    public int DisplayOrder { get; set; }
    public Guid? StudentId { get; set; }
    /// <summary>
    /// ContactPerson has no such property, so this value is not stored with the entity.
    /// </summary>
    public bool IsSendRegistrationSms { get; set; }
}
