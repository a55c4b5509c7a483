/*
 * Request to create a certificate for one student: the certificate kind, optional check-out and
 * issue dates, and a zip file name.
 */
using System;

namespace Zaltavan.School.Students;

public class CreateCertificateInput
{
    public Guid StudentId { get; set; }
    public DateTime? CheckOutDate { get; set; }
    public DateTime? IssueDate { get; set; }
    public CertificateType CertificateType { get; set; }
    public string ZipFileName { get; set; }
}
