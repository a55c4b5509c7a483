using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Attachments
{
    public class AttachmentDto : EntityDto<Guid>
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string EntityType { get; set; }
        public Guid EntityId { get; set; }
        public string Group { get; set; }
        public Guid FileId { get; set; }
        public string MimeType { get; set; }
        public int DisplayOrder { get; set; }
        /// <summary>
        /// Returned so the client can send it back in AttachmentUpdateDto, letting a stale update
        /// be rejected.
        /// </summary>
        public string ConcurrencyStamp { get; set; }
    }
}
