/*
 * Arguments of the certificate batch job: tenant, student ids, issue date, certificate type and
 * batch name.
 */
using System;
using System.Collections.Generic;

namespace Zaltavan.School.Students.BackgroundJobs;

public class CreateCertificatesJobArgs
{
    public Guid? TenantId { get; set; }
    public List<Guid> StudentIds { get; set; }
    public DateTime? IssueDate { get; set; }
    public CertificateType CertificateType { get; set; }
    /// <summary>
    /// Names both the folder that is zipped and the cache keys.
    /// </summary>
    public string BatchName { get; set; }
}
