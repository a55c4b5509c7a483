/*
 * Stores file bytes in the distributed cache under the file token, for a short download window.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Distributed;
using Volo.Abp.Caching;
using Volo.Abp.DependencyInjection;

namespace Zaltavan.School.Storage;

public class TempFileCacheManager : ITempFileCacheManager, ITransientDependency
{
    private readonly IDistributedCache<byte[]> _cache;

    public TempFileCacheManager(IDistributedCache<byte[]> cache)
    {
        _cache = cache;
    }

    public Task SetFileAsync(string token, byte[] content)
    {
        // Each entry expires one minute after it is written. Setting the same token again replaces
        // the content and restarts the minute.
        return _cache.SetAsync(token, content, new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(1) });
    }
}
