/*
 * Carries a contact person to clients with its inherited Guid Id. It has the entity's fields but
 * neither SMS flag from the create and update DTOs.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Contacts;

public class ContactPersonDto : EntityDto<Guid>
{
    public string Name { get; set; }
    public string Surname { get; set; }
    public string FullName { get; set; }
    public ContactPersonType ContactPersonType { get; set; }
    public string PhoneNumber { get; set; }
    public string Description { get; set; }
    public bool IsPrimary { get; set; }
    public int DisplayOrder { get; set; }
    public Guid? StudentId { get; set; }
}
