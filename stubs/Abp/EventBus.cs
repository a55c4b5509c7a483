// Stand-in for Volo.Abp.EventBus.Distributed: events go in-process to the registered handlers, after the unit of
// work commits (or at once when onUnitOfWorkComplete is false).
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Uow;

namespace Volo.Abp.EventBus.Distributed
{
    public interface IDistributedEventHandler<in TEvent>
    {
        Task HandleEventAsync(TEvent eventData);
    }

    public interface IDistributedEventBus
    {
        Task PublishAsync<TEvent>(TEvent eventData, bool onUnitOfWorkComplete = true, bool useOutbox = true) where TEvent : class;
    }

    public class LocalDistributedEventBus : IDistributedEventBus, ITransientDependency
    {
        private readonly IServiceProvider _serviceProvider;

        public LocalDistributedEventBus(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// useOutbox is ignored and no outbox exists. The event only reaches this process's
        /// handlers, one after another. ABP's distributed bus with an outbox configured stores the
        /// event instead.
        /// </summary>
        public Task PublishAsync<TEvent>(TEvent eventData, bool onUnitOfWorkComplete = true, bool useOutbox = true) where TEvent : class
        {
            if (!onUnitOfWorkComplete)
            {
                return DispatchAsync(eventData);
            }

            _serviceProvider.GetRequiredService<IUnitOfWork>().OnCompleted(() => DispatchAsync(eventData));
            return Task.CompletedTask;
        }

        private async Task DispatchAsync<TEvent>(TEvent eventData)
        {
            foreach (var handler in _serviceProvider.GetServices<IDistributedEventHandler<TEvent>>())
            {
                await handler.HandleEventAsync(eventData);
            }
        }
    }
}
