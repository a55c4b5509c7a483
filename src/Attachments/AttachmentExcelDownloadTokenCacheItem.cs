/*
 * Serializable type whose only member is one token string.
 */
using System;

namespace Zaltavan.School.Attachments
{
    [Serializable]
    public class AttachmentExcelDownloadTokenCacheItem
    {
        public string Token { get; set; }
    }
}
