/*
 * Stores file bytes in a cache under a token.
 */
using System.Threading.Tasks;

namespace Zaltavan.School.Storage;

public interface ITempFileCacheManager
{
    Task SetFileAsync(string token, byte[] content);
}
