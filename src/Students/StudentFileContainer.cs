/*
 * Empty marker class; its attribute gives ABP blob storing the container name "student-file".
 */
using Volo.Abp.BlobStoring;

namespace Zaltavan.School.Students
{
    [BlobContainerName("student-file")]
    public class StudentFileContainer
    {

    }

}
