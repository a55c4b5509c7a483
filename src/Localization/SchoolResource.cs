/*
 * Empty class with no members, so only its type identity can be used by callers.
 */
namespace Zaltavan.School.Localization;

public class SchoolResource
{
}
