// Namespaces StudentsAppServiceBase imports without using anything from them (an empty namespace exists only
// within its own compilation, so the framework one is declared here too).
namespace Zaltavan.School.Emailing
{
}

namespace Zaltavan.School.Properties
{
}

namespace Volo.CmsKit.Users
{
}
