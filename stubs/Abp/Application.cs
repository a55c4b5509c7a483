// Stand-in for Volo.Abp.Ddd.Application(.Contracts): the application service base and the paging DTOs.
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Guids;
using Volo.Abp.Linq;
using Volo.Abp.Localization;
using Volo.Abp.MultiTenancy;
using Volo.Abp.ObjectMapping;
using Volo.Abp.Settings;
using Volo.Abp.Timing;
using Volo.Abp.Uow;
using Volo.Abp.Users;

namespace Volo.Abp.Application.Services
{
    public interface IApplicationService : IRemoteService
    {
    }

    public abstract class ApplicationService : IApplicationService, ITransientDependency
    {
        public IAbpLazyServiceProvider LazyServiceProvider { get; set; }

        protected Type LocalizationResource { get; set; }

        protected IStringLocalizer L => LazyServiceProvider.LazyGetRequiredService<IStringLocalizerFactory>()
            .Create(LocalizationResource ?? LazyServiceProvider.LazyGetRequiredService<IOptions<AbpLocalizationOptions>>().Value.DefaultResourceType);

        protected IObjectMapper ObjectMapper => LazyServiceProvider.LazyGetRequiredService<IObjectMapper>();
        protected ICurrentTenant CurrentTenant => LazyServiceProvider.LazyGetRequiredService<ICurrentTenant>();
        protected ICurrentUser CurrentUser => LazyServiceProvider.LazyGetRequiredService<ICurrentUser>();
        protected IAsyncQueryableExecuter AsyncExecuter => LazyServiceProvider.LazyGetRequiredService<IAsyncQueryableExecuter>();
        protected IGuidGenerator GuidGenerator => LazyServiceProvider.LazyGetRequiredService<IGuidGenerator>();
        protected IClock Clock => LazyServiceProvider.LazyGetRequiredService<IClock>();
        /// <summary>
        /// Here this is resolved straight from the container as IUnitOfWork. In ABP it is the
        /// unit-of-work manager's current unit of work, which is null when none is active.
        /// </summary>
        protected IUnitOfWork CurrentUnitOfWork => LazyServiceProvider.LazyGetRequiredService<IUnitOfWork>();
        protected ISettingProvider SettingProvider => LazyServiceProvider.LazyGetRequiredService<ISettingProvider>();
        protected ILogger Logger => LazyServiceProvider.LazyGetService<ILoggerFactory>()?.CreateLogger(GetType().FullName) ?? NullLogger.Instance;
    }
}

namespace Volo.Abp.Application.Dtos
{
    [Serializable]
    public class EntityDto<TKey>
    {
        public TKey Id { get; set; }
    }

    [Serializable]
    public class PagedResultDto<T>
    {
        public long TotalCount { get; set; }
        public IReadOnlyList<T> Items { get; set; } = new List<T>();

        public PagedResultDto()
        {
        }

        public PagedResultDto(long totalCount, IReadOnlyList<T> items)
        {
            TotalCount = totalCount;
            Items = items;
        }
    }

    [Serializable]
    public class PagedResultRequestDto
    {
        public static int DefaultMaxResultCount { get; set; } = 10;
        /// <summary>
        /// Nothing here checks MaxResultCount against this limit; ABP's request DTO gives a
        /// validation error when MaxResultCount exceeds it.
        /// </summary>
        public static int MaxMaxResultCount { get; set; } = 1000;

        [System.ComponentModel.DataAnnotations.Range(0, int.MaxValue)]
        public virtual int SkipCount { get; set; }

        [System.ComponentModel.DataAnnotations.Range(1, int.MaxValue)]
        public virtual int MaxResultCount { get; set; } = DefaultMaxResultCount;
    }

    [Serializable]
    public class PagedAndSortedResultRequestDto : PagedResultRequestDto
    {
        public virtual string Sorting { get; set; }
    }
}
