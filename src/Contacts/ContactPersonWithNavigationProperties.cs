/*
 * Pairs a contact person with the Student that its StudentId refers to.
 */
using Zaltavan.School.Students;

namespace Zaltavan.School.Contacts;

public class ContactPersonWithNavigationProperties
{
    public ContactPerson ContactPerson { get; set; }

    public Student Student { get; set; }
}
