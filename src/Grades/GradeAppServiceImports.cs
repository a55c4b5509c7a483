// GradeAppService imports this namespace without using a type from it; its types come with the follow-ups area.
namespace Zaltavan.School.Comments
{
}
