/*
 * Serializable class holding one token string, so instances can be stored in serialized form.
 */
using System;

namespace Zaltavan.School.Students
{
    [Serializable]
    public class StudentExcelDownloadTokenCacheItem
    {
        public string Token { get; set; }
    }

}
