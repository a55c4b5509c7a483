/*
 * Carries a file's name, MIME type and bytes for download.
 */
namespace Zaltavan.School.Shared
{
    public class FileDownloadDto
    {
        public string FileName { get; set; }
        public string MimeType { get; set; }
        public byte[] Content { get; set; }
    }
}
