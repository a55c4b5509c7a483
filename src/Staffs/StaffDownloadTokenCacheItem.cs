/*
 * A serializable cache entry that holds only a download token string.
 */
using System;

namespace Zaltavan.School.Staffs;

public abstract class StaffDownloadTokenCacheItemBase
{
    public string Token { get; set; }
}

[Serializable]
public class StaffDownloadTokenCacheItem : StaffDownloadTokenCacheItemBase
{
}
