using Zaltavan.School.Localization;
using Volo.Abp.Application.Services;

namespace Zaltavan.School;

/* Inherit your application services from this class.
 */
public abstract class SchoolAppService : ApplicationService
{
    protected SchoolAppService()
    {
        // Localized strings in derived services resolve against the school resource.
        LocalizationResource = typeof(SchoolResource);
    }
}
