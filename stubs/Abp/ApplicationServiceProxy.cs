// Stand-in for ABP's interceptors: app services and domain services get their inherited members by property
// injection, and an app-service interface resolves to a proxy that checks [Authorize]/[AllowAnonymous] of the
// implementing class and method (policy name = permission name) before it calls.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Services;
using Volo.Abp.Authorization;
using Volo.Abp.Authorization.Permissions;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Services;
using Volo.Abp.Users;

namespace Volo.Abp.Application
{
    public class ApplicationServiceProxy : DispatchProxy
    {
        private object _target;
        private IServiceProvider _serviceProvider;

        public static void ReplaceRegistrations(IServiceCollection services)
        {
            var implementationTypes = services.Select(d => d.ImplementationType)
                .Where(t => t != null && !t.IsAbstract && (typeof(ApplicationService).IsAssignableFrom(t) || typeof(DomainService).IsAssignableFrom(t)))
                .Distinct().ToList();
            foreach (var implementationType in implementationTypes)
            {
                foreach (var descriptor in services.Where(d => d.ImplementationType == implementationType).ToList())
                {
                    var serviceType = descriptor.ServiceType;
                    // Only interface registrations of application services are wrapped, so a
                    // service resolved by its class skips the [Authorize] check. ABP's
                    // interceptors also reach virtual methods of services resolved by class.
                    var proxied = serviceType.IsInterface && typeof(ApplicationService).IsAssignableFrom(implementationType);
                    services.Remove(descriptor);
                    services.Add(new ServiceDescriptor(serviceType, sp => proxied
                        ? Wrap(serviceType, CreateService(sp, implementationType), sp)
                        : CreateService(sp, implementationType), descriptor.Lifetime));
                }
            }
        }

        private static object CreateService(IServiceProvider serviceProvider, Type implementationType)
        {
            var service = ActivatorUtilities.CreateInstance(serviceProvider, implementationType);
            var lazyServiceProvider = serviceProvider.GetRequiredService<IAbpLazyServiceProvider>();
            if (service is ApplicationService applicationService)
            {
                applicationService.LazyServiceProvider = lazyServiceProvider;
            }
            else
            {
                ((DomainService)service).LazyServiceProvider = lazyServiceProvider;
            }

            return service;
        }

        private static object Wrap(Type interfaceType, object target, IServiceProvider serviceProvider)
        {
            var proxy = (ApplicationServiceProxy)Create(interfaceType, typeof(ApplicationServiceProxy));
            proxy._target = target;
            proxy._serviceProvider = serviceProvider;
            return proxy;
        }

        /// <summary>
        /// Only authorization runs around the call; ABP's interceptors also add validation, a unit
        /// of work and auditing to application-service calls.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args)
        {
            var map = _target.GetType().GetInterfaceMap(method.DeclaringType);
            CheckAuthorization(map.TargetMethods[Array.IndexOf(map.InterfaceMethods, method)]);
            try
            {
                return method.Invoke(_target, args);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException!).Throw();
                throw;
            }
        }

        private void CheckAuthorization(MethodInfo method)
        {
            if (method.IsDefined(typeof(AllowAnonymousAttribute), true) || _target.GetType().IsDefined(typeof(AllowAnonymousAttribute), true))
            {
                return;
            }

            var policies = _target.GetType().GetCustomAttributes<AuthorizeAttribute>(true)
                .Concat(method.GetCustomAttributes<AuthorizeAttribute>(true)).Select(a => a.Policy).ToList();
            if (policies.Count == 0)
            {
                return;
            }

            if (!_serviceProvider.GetRequiredService<ICurrentUser>().IsAuthenticated)
            {
                throw new AbpAuthorizationException("Authorization failed! User has not logged in.");
            }

            var permissionChecker = _serviceProvider.GetRequiredService<IPermissionChecker>();
            foreach (var policy in policies.Where(p => p != null))
            {
                // The permission check blocks on its task here, whereas ABP awaits it.
                if (!permissionChecker.IsGrantedAsync(policy).GetAwaiter().GetResult())
                {
                    throw new AbpAuthorizationException("Authorization failed! Given policy has not granted: " + policy);
                }
            }
        }
    }
}
