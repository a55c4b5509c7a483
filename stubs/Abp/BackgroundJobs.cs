// Stand-in for Volo.Abp.BackgroundJobs: the job manager contract (ClassesAppService imports the namespace;
// the in-process runner comes with the services that enqueue jobs).
using System.Threading.Tasks;

namespace Volo.Abp.BackgroundJobs
{
    public interface IBackgroundJobManager
    {
        Task<string> EnqueueAsync<TArgs>(TArgs args);
    }
}
