/*
 * Kinds of certificate that a request or a filter can name.
 */
namespace Zaltavan.School.Students;

public enum CertificateType
{
    Graduation,
    ProgressAward,
    Other
}
