// Stand-in for Volo.Abp.Caching: typed distributed caches over Microsoft's IDistributedCache, values as JSON.
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Distributed;

namespace Volo.Abp.Caching
{
    public interface IDistributedCache<TCacheItem> : IDistributedCache<TCacheItem, string>
    {
    }

    public interface IDistributedCache<TCacheItem, TCacheKey>
    {
        Task<TCacheItem> GetAsync(TCacheKey key);
        Task SetAsync(TCacheKey key, TCacheItem value, DistributedCacheEntryOptions options = null);
        TCacheItem GetOrAdd(TCacheKey key, Func<TCacheItem> factory, Func<DistributedCacheEntryOptions> optionsFactory = null);
    }

    public class DistributedCache<TCacheItem> : DistributedCache<TCacheItem, string>, IDistributedCache<TCacheItem>
    {
        public DistributedCache(IDistributedCache cache) : base(cache)
        {
        }
    }

    public class DistributedCache<TCacheItem, TCacheKey> : IDistributedCache<TCacheItem, TCacheKey>
    {
        private readonly IDistributedCache _cache;

        public DistributedCache(IDistributedCache cache)
        {
            _cache = cache;
        }

        private static string NormalizeKey(TCacheKey key) => typeof(TCacheItem).FullName + ":" + key;

        public async Task<TCacheItem> GetAsync(TCacheKey key)
        {
            var bytes = await _cache.GetAsync(NormalizeKey(key));
            return bytes == null ? default : JsonSerializer.Deserialize<TCacheItem>(bytes);
        }

        public Task SetAsync(TCacheKey key, TCacheItem value, DistributedCacheEntryOptions options = null) =>
            _cache.SetAsync(NormalizeKey(key), JsonSerializer.SerializeToUtf8Bytes(value), options ?? new DistributedCacheEntryOptions());

        /// <summary>
        /// Lookup, factory and store run without a lock, so concurrent callers may each run the
        /// factory; ABP's GetOrAdd locks around them.
        /// </summary>
        public TCacheItem GetOrAdd(TCacheKey key, Func<TCacheItem> factory, Func<DistributedCacheEntryOptions> optionsFactory = null)
        {
            var bytes = _cache.Get(NormalizeKey(key));
            if (bytes != null)
            {
                return JsonSerializer.Deserialize<TCacheItem>(bytes);
            }

            var value = factory();
            _cache.Set(NormalizeKey(key), JsonSerializer.SerializeToUtf8Bytes(value), optionsFactory?.Invoke() ?? new DistributedCacheEntryOptions());
            return value;
        }
    }
}
