/*
 * Input for an attachment spreadsheet export. It holds a download token, a free-text filter, and
 * the same per-field filters as the list query, but no paging or sorting.
 */
using System;

namespace Zaltavan.School.Attachments
{
    public class AttachmentExcelDownloadDto
    {
        /// <summary>
        /// A string that the caller passes in, of the same kind GetDownloadTokenAsync returns
        /// wrapped in DownloadTokenResultDto.
        /// </summary>
        public string DownloadToken { get; set; }
        public string FilterText { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string EntityType { get; set; }
        public Guid? EntityId { get; set; }
        public string Group { get; set; }
        public Guid? FileId { get; set; }
        public string MimeType { get; set; }
        /// <summary>
        /// DisplayOrderMin and DisplayOrderMax bound a range, and either can be left null.
        /// </summary>
        public int? DisplayOrderMin { get; set; }
        public int? DisplayOrderMax { get; set; }
    }
}
