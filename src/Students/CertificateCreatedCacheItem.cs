/*
 * Cache entry recording that a student's certificate was created in a batch.
 */
using System;

namespace Zaltavan.School.Students;

[Serializable]
public class CertificateCreatedCacheItem
{
    public Guid StudentId { get; set; }
    public bool Created { get; set; }
    public string BatchName { get; set; }
}
