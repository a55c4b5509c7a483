// Stand-in for Volo.Abp.Ddd.Domain: entity bases, domain services, the repository contract and its errors.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Guids;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Timing;

namespace Volo.Abp.Data
{
    public interface IHasConcurrencyStamp
    {
        string ConcurrencyStamp { get; set; }
    }

    public static class ConcurrencyStampExtensions
    {
        public static void SetConcurrencyStampIfNotNull(this IHasConcurrencyStamp entity, string concurrencyStamp)
        {
            if (!string.IsNullOrEmpty(concurrencyStamp))
            {
                entity.ConcurrencyStamp = concurrencyStamp;
            }
        }
    }
}

namespace Volo.Abp.MultiTenancy
{
    public interface IMultiTenant
    {
        Guid? TenantId { get; }
    }
}

namespace Volo.Abp.Domain.Entities
{
    [Serializable]
    public abstract class Entity<TKey>
    {
        /// <summary>
        /// Id has a public setter here; in ABP's Entity&lt;TKey&gt; the setter is protected, so
        /// only the entity's own code sets it.
        /// </summary>
        public virtual TKey Id { get; set; }

        protected Entity()
        {
        }

        protected Entity(TKey id)
        {
            Id = id;
        }
    }

    [Serializable]
    public abstract class AggregateRoot<TKey> : Entity<TKey>, IHasConcurrencyStamp
    {
        public virtual string ConcurrencyStamp { get; set; } = Guid.NewGuid().ToString("N");

        protected AggregateRoot()
        {
        }

        protected AggregateRoot(TKey id) : base(id)
        {
        }
    }

    [Serializable]
    public abstract class FullAuditedAggregateRoot<TKey> : AggregateRoot<TKey>, ISoftDelete
    {
        public virtual DateTime CreationTime { get; set; }
        public virtual Guid? CreatorId { get; set; }
        public virtual DateTime? LastModificationTime { get; set; }
        public virtual Guid? LastModifierId { get; set; }
        public virtual bool IsDeleted { get; set; }
        public virtual Guid? DeleterId { get; set; }
        public virtual DateTime? DeletionTime { get; set; }

        protected FullAuditedAggregateRoot()
        {
        }

        protected FullAuditedAggregateRoot(TKey id) : base(id)
        {
        }
    }

    public class EntityNotFoundException : AbpException
    {
        public EntityNotFoundException(Type entityType, object id)
            : base($"There is no such an entity. Entity type: {entityType.FullName}, id: {id}")
        {
        }
    }
}

namespace Volo.Abp.Domain.Services
{
    /// <summary>
    /// Only these three helpers are offered here; ABP's DomainService also has a logger, a logger
    /// factory and AsyncExecuter.
    /// </summary>
    public abstract class DomainService : ITransientDependency
    {
        public IAbpLazyServiceProvider LazyServiceProvider { get; set; }

        protected IGuidGenerator GuidGenerator => LazyServiceProvider.LazyGetRequiredService<IGuidGenerator>();
        protected IClock Clock => LazyServiceProvider.LazyGetRequiredService<IClock>();
        protected ICurrentTenant CurrentTenant => LazyServiceProvider.LazyGetRequiredService<ICurrentTenant>();
    }
}

namespace Volo.Abp.Domain.Repositories
{
    public interface IRepository<TEntity, TKey> where TEntity : Entity<TKey>
    {
        Task<TEntity> GetAsync(TKey id);
        Task<IQueryable<TEntity>> GetQueryableAsync();
        Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false);
        Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false);
        Task DeleteAsync(TKey id, bool autoSave = false);
        Task InsertManyAsync(IEnumerable<TEntity> entities, bool autoSave = false);
        Task UpdateManyAsync(IEnumerable<TEntity> entities, bool autoSave = false);
        Task DeleteManyAsync(IEnumerable<TEntity> entities, bool autoSave = false);
        Task DeleteManyAsync(IEnumerable<TKey> ids, bool autoSave = false);
    }

    public static class RepositoryAsyncExtensions
    {
        public static async Task<TEntity> FirstOrDefaultAsync<TEntity, TKey>(this IRepository<TEntity, TKey> repository, Expression<Func<TEntity, bool>> predicate)
            where TEntity : Entity<TKey>
        {
            return await (await repository.GetQueryableAsync()).FirstOrDefaultAsync(predicate);
        }
    }
}
