/*
 * Sets up the school application layer as a module and configures its services at startup. The
 * DependsOn list has the framework initialise the domain, the contracts and a set of framework and
 * add-on application modules before this one. ConfigureServices registers the AutoMapper profiles
 * found in this assembly. Only when the CmsKit tags global feature is enabled does it also declare
 * "Student" as an entity type that can be tagged.
 */
using AutoMapper;
using Volo.Abp.Account;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Gdpr;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;
using Volo.Abp.FeatureManagement;
using Volo.Abp.Identity;
using Volo.Abp.LanguageManagement;
using Volo.Abp.OpenIddict;
using Volo.Abp.PermissionManagement;
using Volo.Abp.SettingManagement;
using Volo.Abp.TextTemplateManagement;
using Volo.Abp.AutoMapper;
using Volo.Abp.AuditLogging;
using Volo.CmsKit;
using Volo.CmsKit.GlobalFeatures;
using Volo.CmsKit.Tags;
using Volo.Saas.Host;
using Zaltavan.School.Localization;
using EasyAbp.FileManagement;
using Zaltavan.FM;
using EasyAbp.Abp.SettingUi;
using Volo.Abp.GlobalFeatures;

namespace Zaltavan.School;

[DependsOn(
    typeof(SchoolDomainModule),
    typeof(SchoolApplicationContractsModule),
    typeof(FMApplicationModule),
    typeof(AbpPermissionManagementApplicationModule),
    typeof(AbpFeatureManagementApplicationModule),
    typeof(AbpIdentityApplicationModule),
    typeof(AbpAccountPublicApplicationModule),
    typeof(AbpAccountAdminApplicationModule),
    typeof(SaasHostApplicationModule),
    typeof(AbpAuditLoggingApplicationModule),
    typeof(TextTemplateManagementApplicationModule),
    typeof(AbpOpenIddictProApplicationModule),
    typeof(LanguageManagementApplicationModule),
    typeof(AbpGdprApplicationModule),
    typeof(CmsKitProApplicationModule),
    typeof(AbpSettingManagementApplicationModule),
    typeof(FileManagementApplicationModule),
    typeof(AbpSettingUiApplicationModule)
)]
public class SchoolApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        Configure<AbpAutoMapperOptions>(options =>
        {
            // With validate set to false, profiles are added without AutoMapper configuration
            // validation, so an unmapped destination member does not stop startup.
            options.AddMaps<SchoolApplicationModule>(validate: false);
        });

        // The feature switch is read once, while services are configured, so the tag registration
        // depends on its state at startup.
        if (GlobalFeatureManager.Instance.IsEnabled<TagsFeature>())
        {
            Configure<CmsKitTagOptions>(options =>
            {
                // The display name comes from the "Student" key in SchoolResource. The three
                // policy arrays are identical, so the same two student permissions govern every
                // tag operation this definition takes policies for.
                options.EntityTypes.Add(new TagEntityTypeDefiniton("Student", LocalizableString.Create<SchoolResource>("Student"), new[] { "School.Students.Create", "School.Students.Edit" }, new[] { "School.Students.Create", "School.Students.Edit" }, new[] { "School.Students.Create", "School.Students.Edit" }));
            });
        }
    }
}
