// GradeAppService imports these two namespaces without using a type from them; their types come with the follow-ups area.
namespace Zaltavan.School.Comments
{
}

namespace Zaltavan.School.Follows
{
}
