/*
 * Kind of certificate; the members are numbered 0, 1 and 2 in declaration order.
 */
namespace Zaltavan.School.Approvals
{
    public enum CertificateType
    {
        Graduation,
        Award,
        Others
    }
}
