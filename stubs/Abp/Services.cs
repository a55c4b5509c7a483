// Stand-in for the small ABP services an application service reaches: clock, GUIDs, current user and
// tenant (read from the signed-in principal), async LINQ, settings (read from configuration), permissions
// (granted per user name in configuration) and global features.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Security.Claims;

namespace Volo.Abp.Timing
{
    public interface IClock
    {
        DateTime Now { get; }
    }

    public class Clock : IClock, ISingletonDependency
    {
        /// <summary>
        /// Always local time, unlike ABP's Clock, which gives UTC when AbpClockOptions.Kind is Utc.
        /// </summary>
        public DateTime Now => DateTime.Now;
    }
}

namespace Volo.Abp.Guids
{
    public interface IGuidGenerator
    {
        Guid Create();
    }

    public class GuidGenerator : IGuidGenerator, ISingletonDependency
    {
        /// <summary>
        /// Random GUIDs; ABP's default generator makes sequential ones.
        /// </summary>
        public Guid Create() => Guid.NewGuid();
    }
}

namespace Volo.Abp.Security.Claims
{
    public static class AbpClaimTypes
    {
        public const string TenantId = "tenantid";
        public const string TenantName = "tenantname";
    }

    public interface ICurrentPrincipalAccessor
    {
        ClaimsPrincipal Principal { get; }
    }

    public class ThreadCurrentPrincipalAccessor : ICurrentPrincipalAccessor, ISingletonDependency
    {
        public virtual ClaimsPrincipal Principal => Thread.CurrentPrincipal as ClaimsPrincipal;
    }
}

namespace Volo.Abp.Users
{
    public interface ICurrentUser
    {
        bool IsAuthenticated { get; }
        Guid? Id { get; }
        string UserName { get; }
    }

    public class CurrentUser : ICurrentUser, ITransientDependency
    {
        private readonly ICurrentPrincipalAccessor _principalAccessor;

        public CurrentUser(ICurrentPrincipalAccessor principalAccessor)
        {
            _principalAccessor = principalAccessor;
        }

        public bool IsAuthenticated => Id.HasValue;
        public Guid? Id => Guid.TryParse(_principalAccessor.Principal?.FindFirst(ClaimTypes.NameIdentifier)?.Value, out var id) ? id : null;
        public string UserName => _principalAccessor.Principal?.FindFirst(ClaimTypes.Name)?.Value;
    }
}

namespace Volo.Abp.MultiTenancy
{
    public interface ICurrentTenant
    {
        Guid? Id { get; }
        string Name { get; }
    }

    public class CurrentTenant : ICurrentTenant, ITransientDependency
    {
        private readonly ICurrentPrincipalAccessor _principalAccessor;

        public CurrentTenant(ICurrentPrincipalAccessor principalAccessor)
        {
            _principalAccessor = principalAccessor;
        }

        /// <summary>
        /// Read straight from the principal's claims, unlike ABP, where the tenant is an ambient
        /// value set by tenant resolution or ICurrentTenant.Change.
        /// </summary>
        public Guid? Id => Guid.TryParse(_principalAccessor.Principal?.FindFirst(AbpClaimTypes.TenantId)?.Value, out var id) ? id : null;
        public string Name => _principalAccessor.Principal?.FindFirst(AbpClaimTypes.TenantName)?.Value;
    }
}

namespace Volo.Abp.Linq
{
    public interface IAsyncQueryableExecuter
    {
        Task<List<T>> ToListAsync<T>(IQueryable<T> queryable);
        Task<T> FirstOrDefaultAsync<T>(IQueryable<T> queryable);
    }

    public class AsyncQueryableExecuter : IAsyncQueryableExecuter, ISingletonDependency
    {
        /// <summary>
        /// EF Core's ToListAsync throws for a queryable that is not an EF query; ABP's executer
        /// runs such a query synchronously instead.
        /// </summary>
        public Task<List<T>> ToListAsync<T>(IQueryable<T> queryable) => EntityFrameworkQueryableExtensions.ToListAsync(queryable);
        public Task<T> FirstOrDefaultAsync<T>(IQueryable<T> queryable) => EntityFrameworkQueryableExtensions.FirstOrDefaultAsync(queryable);
    }
}

namespace Volo.Abp.Settings
{
    public interface ISettingProvider
    {
        Task<string> GetOrNullAsync(string name);
    }

    public class ConfigurationSettingProvider : ISettingProvider, ITransientDependency
    {
        private readonly IConfiguration _configuration;

        public ConfigurationSettingProvider(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// Only configuration is read, so an unknown name gives null; ABP also checks user, tenant
        /// and global values and throws for an undefined setting.
        /// </summary>
        public Task<string> GetOrNullAsync(string name) => Task.FromResult(_configuration["Settings:" + name]);
    }

    public static class SettingProviderExtensions
    {
        public static async Task<T> GetAsync<T>(this ISettingProvider settingProvider, string name, T defaultValue = default)
            where T : struct
        {
            var value = await settingProvider.GetOrNullAsync(name);
            return value == null ? defaultValue : (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

namespace Volo.Abp.Authorization
{
    public class AbpAuthorizationException : AbpException
    {
        public AbpAuthorizationException(string message = null) : base(message)
        {
        }
    }
}

namespace Volo.Abp.Authorization.Permissions
{
    public interface IPermissionChecker
    {
        Task<bool> IsGrantedAsync(string name);
    }

    public class ConfigurationPermissionChecker : IPermissionChecker, ITransientDependency
    {
        private readonly IConfiguration _configuration;
        private readonly ICurrentPrincipalAccessor _principalAccessor;

        public ConfigurationPermissionChecker(IConfiguration configuration, ICurrentPrincipalAccessor principalAccessor)
        {
            _configuration = configuration;
            _principalAccessor = principalAccessor;
        }

        public Task<bool> IsGrantedAsync(string name)
        {
            var userName = _principalAccessor.Principal?.FindFirst(ClaimTypes.Name)?.Value;
            var grants = userName == null ? [] : _configuration.GetSection("PermissionGrants:" + userName).GetChildren().Select(x => x.Value);
            return Task.FromResult(grants.Any(x => x == "*" || x == name));
        }
    }
}

namespace Volo.Abp.GlobalFeatures
{
    public class GlobalFeatureManager
    {
        public static GlobalFeatureManager Instance { get; } = new();

        public HashSet<Type> EnabledFeatures { get; } = new();

        public bool IsEnabled<TFeature>() => EnabledFeatures.Contains(typeof(TFeature));
    }
}
