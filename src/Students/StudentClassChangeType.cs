/*
 * Kinds of class change a history record can note; Enroll is the only one, and SetClassesAsync
 * writes it for each new enrolment.
 */
namespace Zaltavan.School.Students;

public enum StudentClassChangeType
{
    Enroll
}
