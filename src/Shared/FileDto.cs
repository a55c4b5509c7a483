/*
 * Carries a file's name, its type, a download token and its bytes.
 */
using System;

namespace Zaltavan.School.Shared
{
    public class FileDto
    {
        public string FileName { get; set; }
        public string FileType { get; set; }
        public string FileToken { get; set; }
        public byte[] FileContent { get; set; }

        public FileDto()
        {
        }

        /// <summary>
        /// Generates a fresh token of 32 hex digits without hyphens; the parameterless constructor
        /// leaves the token null.
        /// </summary>
        public FileDto(string fileName, string fileType)
        {
            FileName = fileName;
            FileType = fileType;
            FileToken = Guid.NewGuid().ToString("N");
        }
    }
}
