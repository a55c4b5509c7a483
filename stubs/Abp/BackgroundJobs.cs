// Stand-in for Volo.Abp.BackgroundJobs (and its Quartz provider): jobs run in-process, each in its own DI scope and
// unit of work, on a background task started once the enqueuing unit of work has completed. The job for TArgs is
// the class of TArgs' assembly that implements IAsyncBackgroundJob<TArgs>.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Uow;

namespace Volo.Abp.BackgroundJobs
{
    public interface IBackgroundJobManager
    {
        Task<string> EnqueueAsync<TArgs>(TArgs args);
    }

    public interface IAsyncBackgroundJob<in TArgs>
    {
        Task ExecuteAsync(TArgs args);
    }

    public abstract class AsyncBackgroundJob<TArgs> : IAsyncBackgroundJob<TArgs>
    {
        public abstract Task ExecuteAsync(TArgs args);
    }

    public class BackgroundJobManager : IBackgroundJobManager, ITransientDependency
    {
        private readonly IServiceScopeFactory _scopeFactory;
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<BackgroundJobManager> _logger;

        public BackgroundJobManager(IServiceScopeFactory scopeFactory, IUnitOfWork unitOfWork, ILogger<BackgroundJobManager> logger)
        {
            _scopeFactory = scopeFactory;
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public Task<string> EnqueueAsync<TArgs>(TArgs args)
        {
            var jobType = typeof(TArgs).Assembly.GetTypes().Single(t => !t.IsAbstract && typeof(IAsyncBackgroundJob<TArgs>).IsAssignableFrom(t));
            _unitOfWork.OnCompleted(() =>
            {
                // Not the request's user, tenant or HTTP context: the job starts with a clean execution context.
                using (ExecutionContext.SuppressFlow())
                {
                    Task.Run(() => RunAsync(jobType, args));
                }

                return Task.CompletedTask;
            });
            return Task.FromResult(Guid.NewGuid().ToString("N"));
        }

        private async Task RunAsync<TArgs>(Type jobType, TArgs args)
        {
            try
            {
                using var scope = _scopeFactory.CreateScope();
                await ((IAsyncBackgroundJob<TArgs>)ActivatorUtilities.CreateInstance(scope.ServiceProvider, jobType)).ExecuteAsync(args);
                await scope.ServiceProvider.GetRequiredService<UnitOfWork>().CompleteAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Background job {JobType} failed", jobType.Name);
            }
        }
    }
}

namespace Volo.Abp.BackgroundJobs.Quartz
{
    [ExposeServices(typeof(QuartzBackgroundJobManager))]
    public class QuartzBackgroundJobManager : BackgroundJobManager
    {
        public QuartzBackgroundJobManager(IServiceScopeFactory scopeFactory, IUnitOfWork unitOfWork, ILogger<BackgroundJobManager> logger)
            : base(scopeFactory, unitOfWork, logger)
        {
        }
    }
}
