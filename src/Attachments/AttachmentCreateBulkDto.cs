/*
 * Input for attaching several stored files to one entity in a single call. One EntityId,
 * EntityType and Group are shared by every id in FileIds.
 */
using System;
using System.Collections.Generic;

namespace Zaltavan.School.Attachments
{
    public class AttachmentCreateBulkDto
    {
        public Guid EntityId { get; set; }
        public string EntityType { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null unless the request supplies it.
        /// </summary>
        public List<Guid> FileIds { get; set; }
        public string Group { get; set; }
    }
}
