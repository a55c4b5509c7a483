// Stand-ins for the modules SchoolApplicationModule depends on (empty: their features are not part of this
// service), CmsKit's tag options and global feature, and the module that wires the stand-ins together.
using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application;
using Volo.Abp.AutoMapper;
using Volo.Abp.Caching;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;

namespace Volo.Abp.Application
{
    public class AbpDddApplicationModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddDistributedMemoryCache();
            // These typed caches are transient here, whereas ABP registers both as singletons in
            // its caching module.
            context.Services.AddTransient(typeof(IDistributedCache<>), typeof(DistributedCache<>));
            context.Services.AddTransient(typeof(IDistributedCache<,>), typeof(DistributedCache<,>));
            Configure<AbpAutoMapperOptions>(options => options.AddMaps<AbpDddApplicationModule>());
        }

        public override void PostConfigureServices(ServiceConfigurationContext context)
        {
            ApplicationServiceProxy.ReplaceRegistrations(context.Services);
        }
    }
}

namespace Volo.Abp.PermissionManagement { [DependsOn(typeof(AbpDddApplicationModule))] public class AbpPermissionManagementApplicationModule : AbpModule { } }
namespace Volo.Abp.FeatureManagement { public class AbpFeatureManagementApplicationModule : AbpModule { } }
namespace Volo.Abp.Identity { public class AbpIdentityApplicationModule : AbpModule { } }
namespace Volo.Abp.Account { public class AbpAccountPublicApplicationModule : AbpModule { } public class AbpAccountAdminApplicationModule : AbpModule { } }
namespace Volo.Saas.Host { public class SaasHostApplicationModule : AbpModule { } }
namespace Volo.Abp.AuditLogging { public class AbpAuditLoggingApplicationModule : AbpModule { } }
namespace Volo.Abp.TextTemplateManagement { public class TextTemplateManagementApplicationModule : AbpModule { } }
namespace Volo.Abp.OpenIddict { public class AbpOpenIddictProApplicationModule : AbpModule { } }
namespace Volo.Abp.LanguageManagement { public class LanguageManagementApplicationModule : AbpModule { } }
namespace Volo.Abp.Gdpr { public class AbpGdprApplicationModule : AbpModule { } }
namespace Volo.Abp.SettingManagement { public class AbpSettingManagementApplicationModule : AbpModule { } }
namespace Volo.Abp.ObjectExtending { public class AbpObjectExtendingModule : AbpModule { } }
namespace EasyAbp.FileManagement { public class FileManagementApplicationModule : AbpModule { } }
namespace EasyAbp.Abp.SettingUi { public class AbpSettingUiApplicationModule : AbpModule { } }
namespace Zaltavan.FM { public class FMApplicationModule : AbpModule { } }
namespace Volo.CmsKit { public class CmsKitProApplicationModule : AbpModule { } }
namespace Volo.CmsKit.GlobalFeatures { public class TagsFeature { } }

namespace Volo.CmsKit.Tags
{
    public class CmsKitTagOptions
    {
        public List<TagEntityTypeDefiniton> EntityTypes { get; } = new();
    }

    public class TagEntityTypeDefiniton
    {
        public string EntityType { get; }
        public ILocalizableString DisplayName { get; }
        public IEnumerable<string> CreatePolicies { get; }
        public IEnumerable<string> UpdatePolicies { get; }
        public IEnumerable<string> DeletePolicies { get; }

        public TagEntityTypeDefiniton(string entityType, ILocalizableString displayName, IEnumerable<string> createPolicies, IEnumerable<string> updatePolicies, IEnumerable<string> deletePolicies)
        {
            EntityType = entityType;
            DisplayName = displayName;
            CreatePolicies = createPolicies;
            UpdatePolicies = updatePolicies;
            DeletePolicies = deletePolicies;
        }
    }
}
