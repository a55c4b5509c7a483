/*
 * Contract that asynchronously turns students with navigation data into a FileDto.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Students.Exporting;

public interface IStudentExcelExporter
{
    Task<FileDto> ExportToFile(List<StudentWithNavigationPropertiesDto> students);
}
