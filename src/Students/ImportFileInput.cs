/*
 * Carries the raw stream that CreateByExcelImportAsync reads students from.
 */
using System.IO;

namespace Zaltavan.School.Students;

public class ImportFileInput
{
    public Stream Content { get; set; }
}
