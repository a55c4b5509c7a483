/*
 * Length limits that the student create and update inputs apply through StringLength.
 */
namespace Zaltavan.School.Students;

public static class StudentConsts
{
    public const int RegisteredResidenceMaxLength = 128;
    public const int RemarkMaxLength = 256;
}
