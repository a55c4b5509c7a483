/*
 * Client-facing form holding DTOs of a contact person and the linked student.
 */
using Zaltavan.School.Students;

namespace Zaltavan.School.Contacts;

public class ContactPersonWithNavigationPropertiesDto
{
    public ContactPersonDto ContactPerson { get; set; }

    public StudentDto Student { get; set; }
}
