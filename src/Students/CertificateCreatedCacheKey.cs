/*
 * Cache key for a student within a named batch; its text form is the batch name, a colon, then the
 * student id as 32 hex digits with no hyphens.
 */
using System;

namespace Zaltavan.School.Students;

[Serializable]
public class CertificateCreatedCacheKey
{
    public Guid StudentId { get; set; }
    public string BatchName { get; set; }

    public override string ToString() => $"{BatchName}:{StudentId:N}";
}
