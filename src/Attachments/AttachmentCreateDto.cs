/*
 * Input for creating a single attachment. It carries every entity field except tenant and audit
 * data.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zaltavan.School.Attachments
{
    public class AttachmentCreateDto
    {
        /// <summary>
        /// Required also rejects empty strings, because AllowEmptyStrings defaults to false.
        /// </summary>
        [Required]
        public string Name { get; set; }
        public string Description { get; set; }
        [Required]
        public string EntityType { get; set; }
        public Guid EntityId { get; set; }
        public string Group { get; set; }
        public Guid FileId { get; set; }
        public string MimeType { get; set; }
        public int DisplayOrder { get; set; }
    }
}
