// Stand-in for Volo.Abp.EntityFrameworkCore: AbpDbContext (ids, audit fields, soft delete, tenant filter,
// concurrency stamp check), the generic EF Core repository and the registration of default repositories.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Timing;
using Volo.Abp.Uow;
using Volo.Abp.Users;

namespace Volo.Abp.Data
{
    public class AbpDbConcurrencyException : AbpException
    {
        public AbpDbConcurrencyException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

namespace Volo.Abp.EntityFrameworkCore
{
    public abstract class AbpDbContext<TDbContext> : DbContext where TDbContext : DbContext
    {
        private readonly IServiceProvider _serviceProvider;

        protected AbpDbContext(DbContextOptions<TDbContext> options) : base(options)
        {
            _serviceProvider = options.FindExtension<CoreOptionsExtension>()?.ApplicationServiceProvider;
            ChangeTracker.StateChanged += (_, e) =>
            {
                if (e.NewState == EntityState.Modified && e.Entry.Entity is IHasConcurrencyStamp stamped)
                {
                    e.Entry.Property(nameof(IHasConcurrencyStamp.ConcurrencyStamp)).OriginalValue = stamped.ConcurrencyStamp;
                    stamped.ConcurrencyStamp = Guid.NewGuid().ToString("N");
                }
            };
        }

        protected Guid? CurrentTenantId => _serviceProvider?.GetService<ICurrentTenant>()?.Id;

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            foreach (var entityType in modelBuilder.Model.GetEntityTypes().ToList())
            {
                typeof(AbpDbContext<TDbContext>).GetMethod(nameof(ConfigureBaseProperties), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .MakeGenericMethod(entityType.ClrType).Invoke(this, [modelBuilder]);
            }
        }

        private void ConfigureBaseProperties<TEntity>(ModelBuilder modelBuilder) where TEntity : class
        {
            var softDelete = typeof(ISoftDelete).IsAssignableFrom(typeof(TEntity));
            var multiTenant = typeof(IMultiTenant).IsAssignableFrom(typeof(TEntity));
            if (typeof(IHasConcurrencyStamp).IsAssignableFrom(typeof(TEntity)))
            {
                modelBuilder.Entity<TEntity>().Property(nameof(IHasConcurrencyStamp.ConcurrencyStamp)).IsConcurrencyToken().HasMaxLength(40);
            }

            // These filters are always on. Nothing checks IDataFilter, so unlike ABP's
            // AbpDbContext, DataFilter.Disable cannot switch soft-delete or tenant filtering off.
            if (softDelete || multiTenant)
            {
                Expression<Func<TEntity, bool>> filter = softDelete && multiTenant
                    ? e => !EF.Property<bool>(e, "IsDeleted") && EF.Property<Guid?>(e, "TenantId") == CurrentTenantId
                    : softDelete
                        ? e => !EF.Property<bool>(e, "IsDeleted")
                        : e => EF.Property<Guid?>(e, "TenantId") == CurrentTenantId;
                modelBuilder.Entity<TEntity>().HasQueryFilter(filter);
            }
        }

        /// <summary>
        /// Only audit fields and soft delete are applied before saving. Unlike ABP's AbpDbContext,
        /// no entity created, updated or deleted events are published for the saved changes.
        /// </summary>
        public override async Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, System.Threading.CancellationToken cancellationToken = default)
        {
            var clock = _serviceProvider?.GetService<IClock>();
            var userId = _serviceProvider?.GetService<ICurrentUser>()?.Id;
            foreach (var entry in ChangeTracker.Entries().ToList())
            {
                ApplyAbpConcepts(entry, clock?.Now ?? DateTime.Now, userId);
            }

            try
            {
                return await base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
            }
            catch (DbUpdateConcurrencyException ex)
            {
                throw new AbpDbConcurrencyException(ex.Message, ex);
            }
        }

        private void ApplyAbpConcepts(EntityEntry entry, DateTime now, Guid? userId)
        {
            if (entry.State == EntityState.Deleted && entry.Entity is ISoftDelete)
            {
                entry.State = EntityState.Modified;
                SetIfExists(entry, "IsDeleted", true);
                SetIfExists(entry, "DeletionTime", now);
                SetIfExists(entry, "DeleterId", userId);
            }

            if (entry.State == EntityState.Added)
            {
                if (entry.Entity is IMultiTenant tenantEntity && tenantEntity.TenantId == null)
                {
                    SetIfExists(entry, "TenantId", CurrentTenantId);
                }

                if (entry.Metadata.FindProperty("CreationTime") is { } creationTime && (DateTime)entry.Property(creationTime.Name).CurrentValue == default)
                {
                    entry.Property(creationTime.Name).CurrentValue = now;
                }

                if (entry.Metadata.FindProperty("CreatorId") != null && entry.Property("CreatorId").CurrentValue == null)
                {
                    entry.Property("CreatorId").CurrentValue = userId;
                }
            }
            else if (entry.State == EntityState.Modified)
            {
                SetIfExists(entry, "LastModificationTime", now);
                SetIfExists(entry, "LastModifierId", userId);
            }
        }

        private static void SetIfExists(EntityEntry entry, string propertyName, object value)
        {
            if (entry.Metadata.FindProperty(propertyName) != null)
            {
                entry.Property(propertyName).CurrentValue = value;
            }
        }
    }

    public interface IDbContextProvider<TDbContext> where TDbContext : DbContext
    {
        Task<TDbContext> GetDbContextAsync();
    }

    public class UnitOfWorkDbContextProvider<TDbContext> : IDbContextProvider<TDbContext> where TDbContext : DbContext
    {
        private readonly TDbContext _dbContext;
        private readonly UnitOfWork _unitOfWork;

        public UnitOfWorkDbContextProvider(TDbContext dbContext, UnitOfWork unitOfWork)
        {
            _dbContext = dbContext;
            _unitOfWork = unitOfWork;
        }

        public async Task<TDbContext> GetDbContextAsync()
        {
            await _unitOfWork.EnlistAsync(_dbContext);
            return _dbContext;
        }
    }
}

namespace Volo.Abp.Domain.Repositories.EntityFrameworkCore
{
    public class EfCoreRepository<TDbContext, TEntity, TKey> : IRepository<TEntity, TKey>, Volo.Abp.DependencyInjection.ITransientDependency
        where TDbContext : DbContext
        where TEntity : Entity<TKey>
    {
        private readonly IDbContextProvider<TDbContext> _dbContextProvider;

        public EfCoreRepository(IDbContextProvider<TDbContext> dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        protected Task<TDbContext> GetDbContextAsync() => _dbContextProvider.GetDbContextAsync();

        protected async Task<DbSet<TEntity>> GetDbSetAsync() => (await GetDbContextAsync()).Set<TEntity>();

        public virtual async Task<IQueryable<TEntity>> GetQueryableAsync() => await GetDbSetAsync();

        public virtual async Task<TEntity> GetAsync(TKey id)
        {
            var ids = new[] { id };
            return await (await GetDbSetAsync()).FirstOrDefaultAsync(e => ids.Contains(e.Id))
                ?? throw new EntityNotFoundException(typeof(TEntity), id);
        }

        public virtual async Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false)
        {
            (await GetDbSetAsync()).Add(entity);
            await SaveIfAsync(autoSave);
            return entity;
        }

        public virtual async Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false)
        {
            // As ABP: an entity the context already tracks (e.g. just inserted) keeps its state; Entry() detects its
            // changes, so a modified entity gets its new concurrency stamp before it is returned.
            var dbContext = await GetDbContextAsync();
            if (dbContext.Entry(entity).State == EntityState.Detached)
            {
                dbContext.Update(entity);
            }

            await SaveIfAsync(autoSave);
            return entity;
        }

        public virtual async Task DeleteAsync(TKey id, bool autoSave = false)
        {
            var ids = new[] { id };
            var entity = await (await GetDbSetAsync()).FirstOrDefaultAsync(e => ids.Contains(e.Id));
            if (entity != null)
            {
                (await GetDbSetAsync()).Remove(entity);
                await SaveIfAsync(autoSave);
            }
        }

        public virtual async Task InsertManyAsync(IEnumerable<TEntity> entities, bool autoSave = false)
        {
            (await GetDbSetAsync()).AddRange(entities);
            await SaveIfAsync(autoSave);
        }

        public virtual async Task UpdateManyAsync(IEnumerable<TEntity> entities, bool autoSave = false)
        {
            foreach (var entity in entities.ToList())
            {
                await UpdateAsync(entity);
            }

            await SaveIfAsync(autoSave);
        }

        public virtual async Task DeleteManyAsync(IEnumerable<TEntity> entities, bool autoSave = false)
        {
            (await GetDbSetAsync()).RemoveRange(entities);
            await SaveIfAsync(autoSave);
        }

        public virtual async Task DeleteManyAsync(IEnumerable<TKey> ids, bool autoSave = false)
        {
            var idList = ids.ToList();
            await DeleteManyAsync(await (await GetDbSetAsync()).Where(e => idList.Contains(e.Id)).ToListAsync(), autoSave);
        }

        private async Task SaveIfAsync(bool autoSave)
        {
            if (autoSave)
            {
                await (await GetDbContextAsync()).SaveChangesAsync();
            }
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class AbpEfCoreServiceCollectionExtensions
    {
        /// <summary>
        /// The lambda configures EF Core directly. A repository is registered for each DbSet
        /// property whose entity is an Entity&lt;Guid&gt;, so other key types get none. ABP's
        /// AddAbpDbContext instead takes a registration options builder and adds default
        /// repositories only when AddDefaultRepositories is called.
        /// </summary>
        public static IServiceCollection AddAbpDbContext<TDbContext>(this IServiceCollection services, Action<DbContextOptionsBuilder> optionsAction)
            where TDbContext : DbContext
        {
            services.AddDbContext<TDbContext>(optionsAction);
            services.TryAddTransient(typeof(IDbContextProvider<TDbContext>), typeof(UnitOfWorkDbContextProvider<TDbContext>));
            foreach (var property in typeof(TDbContext).GetProperties()
                         .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
            {
                var entityType = property.PropertyType.GenericTypeArguments[0];
                if (!typeof(Entity<Guid>).IsAssignableFrom(entityType))
                {
                    continue;
                }

                services.TryAddTransient(typeof(IRepository<,>).MakeGenericType(entityType, typeof(Guid)),
                    typeof(Volo.Abp.Domain.Repositories.EntityFrameworkCore.EfCoreRepository<,,>).MakeGenericType(typeof(TDbContext), entityType, typeof(Guid)));
            }

            return services;
        }
    }
}
