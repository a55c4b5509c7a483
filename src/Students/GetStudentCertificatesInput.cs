/*
 * Student list filters plus a certificate kind and optional issue and check-out dates.
 */
using System;

namespace Zaltavan.School.Students;

public class GetStudentCertificatesInput : GetStudentsInput
{
    public DateTime? IssueDate { get; set; }
    public CertificateType CertificateType { get; set; }
    public DateTime? CheckOutDate { get; set; }
}
