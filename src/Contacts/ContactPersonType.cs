/*
 * Kinds of contact person. With no explicit values, Father is 0, so it is what an unset field of
 * this type holds.
 */
namespace Zaltavan.School.Contacts;

public enum ContactPersonType
{
    Father,
    Mother,
    Guardian,
    Other
}
