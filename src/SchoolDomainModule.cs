/*
 * Configures the domain module at startup. During pre-configuration, before any module's
 * ConfigureServices runs, it enables the CmsKit tags global feature in the static feature manager.
 * It then makes SchoolResource the default localization resource.
 */
using Volo.Abp.GlobalFeatures;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;
using Volo.CmsKit.GlobalFeatures;
using Zaltavan.School.Localization;

namespace Zaltavan.School;

public class SchoolDomainModule : AbpModule
{
    public override void PreConfigureServices(ServiceConfigurationContext context)
    {
        GlobalFeatureManager.Instance.EnabledFeatures.Add(typeof(TagsFeature));
    }

    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        Configure<AbpLocalizationOptions>(options => options.DefaultResourceType = typeof(SchoolResource));
    }
}
