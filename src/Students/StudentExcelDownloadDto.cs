/*
 * Carries the download token needed to fetch the sample import spreadsheet.
 */
namespace Zaltavan.School.Students;

public class StudentExcelDownloadDto
{
    public string DownloadToken { get; set; }
}
