// Stand-in for CmsKit's tags (Volo.CmsKit.Tags): the Tag and EntityTag entities, the entity-tag repository
// over their tables in the host's DbContext, and the model configuration that maps both tables.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Entities;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.MultiTenancy;
using Volo.CmsKit.Tags;

namespace Volo.CmsKit.Tags
{
    public class Tag : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }
        public virtual string EntityType { get; set; }
        public virtual string Name { get; set; }

        protected Tag()
        {
        }

        /// <summary>
        /// Entity type and name are stored without checks here; CmsKit's Tag rejects null or
        /// white-space values and names that are too long.
        /// </summary>
        public Tag(Guid id, string entityType, string name, Guid? tenantId = null) : base(id)
        {
            EntityType = entityType;
            Name = name;
            TenantId = tenantId;
        }
    }

    public class EntityTag : IMultiTenant
    {
        public virtual Guid TagId { get; set; }
        public virtual string EntityId { get; set; }
        public virtual Guid? TenantId { get; set; }

        protected EntityTag()
        {
        }

        public EntityTag(Guid tagId, string entityId, Guid? tenantId = null)
        {
            TagId = tagId;
            EntityId = entityId;
            TenantId = tenantId;
        }
    }

    public interface IEntityTagRepository
    {
        Task<List<string>> GetEntityIdsFilteredByTagAsync(Guid tagId, Guid? tenantId);
    }

    public class EfCoreEntityTagRepository<TDbContext> : IEntityTagRepository where TDbContext : DbContext
    {
        private readonly IDbContextProvider<TDbContext> _dbContextProvider;

        public EfCoreEntityTagRepository(IDbContextProvider<TDbContext> dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        public virtual async Task<List<string>> GetEntityIdsFilteredByTagAsync(Guid tagId, Guid? tenantId)
        {
            return await (await _dbContextProvider.GetDbContextAsync()).Set<EntityTag>()
                .Where(x => x.TagId == tagId && x.TenantId == tenantId)
                .Select(x => x.EntityId)
                .ToListAsync();
        }
    }
}

namespace Volo.CmsKit.EntityFrameworkCore
{
    public static class CmsKitDbContextModelCreatingExtensions
    {
        public static void ConfigureCmsKit(this ModelBuilder builder)
        {
            builder.Entity<Tag>(b =>
            {
                b.ToTable("CmsTags");
                b.Property(x => x.EntityType).IsRequired();
                b.Property(x => x.Name).IsRequired();
            });
            builder.Entity<EntityTag>(b =>
            {
                b.ToTable("CmsEntityTags");
                b.HasKey(x => new { x.EntityId, x.TagId });
            });
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class CmsKitServiceCollectionExtensions
    {
        public static IServiceCollection AddCmsKitTagRepositories<TDbContext>(this IServiceCollection services) where TDbContext : DbContext
        {
            return services.AddTransient<IEntityTagRepository, EfCoreEntityTagRepository<TDbContext>>();
        }
    }
}
