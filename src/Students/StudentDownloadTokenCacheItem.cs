/*
 * Serializable cache entry holding a token; it adds nothing to its base.
 */
using System;

namespace Zaltavan.School.Students
{
    [Serializable]
    public class StudentDownloadTokenCacheItem : StudentDownloadTokenCacheItemBase
    {

    }
}
