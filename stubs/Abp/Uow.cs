// Stand-in for Volo.Abp.Uow: one unit of work per scope (an HTTP request, a background job). DbContexts join it
// in a transaction; CompleteAsync saves, commits and then runs the OnCompleted handlers. Dropping it rolls back.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Uow
{
    public interface IUnitOfWork
    {
        Task SaveChangesAsync();
        void OnCompleted(Func<Task> handler);
    }

    public class UnitOfWork : IUnitOfWork, IScopedDependency
    {
        private readonly List<DbContext> _dbContexts = new();
        private readonly List<Func<Task>> _completedHandlers = new();

        public async Task EnlistAsync(DbContext dbContext)
        {
            if (!_dbContexts.Contains(dbContext))
            {
                _dbContexts.Add(dbContext);
                await dbContext.Database.BeginTransactionAsync();
            }
        }

        public async Task SaveChangesAsync()
        {
            foreach (var dbContext in _dbContexts)
            {
                await dbContext.SaveChangesAsync();
            }
        }

        public void OnCompleted(Func<Task> handler) => _completedHandlers.Add(handler);

        public async Task CompleteAsync()
        {
            await SaveChangesAsync();
            foreach (var dbContext in _dbContexts)
            {
                await dbContext.Database.CommitTransactionAsync();
            }

            // By index: a handler may add more (an event published after the commit).
            for (var i = 0; i < _completedHandlers.Count; i++)
            {
                await _completedHandlers[i]();
            }

            await SaveChangesAsync();
        }
    }
}
