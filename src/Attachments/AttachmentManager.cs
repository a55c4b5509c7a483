/*
 * Domain service that creates and updates attachments through the repository. New ids come from
 * GuidGenerator. Updates overwrite every descriptive field and can enforce optimistic concurrency
 * through the stamp the caller passes back.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Data;
using Volo.Abp.Domain.Services;

namespace Zaltavan.School.Attachments
{
    public class AttachmentManager : DomainService
    {
        protected IAttachmentRepository _attachmentRepository;

        public AttachmentManager(IAttachmentRepository attachmentRepository)
        {
            _attachmentRepository = attachmentRepository;
        }

        public virtual async Task<Attachment> CreateAsync(string name, string description, string entityType, Guid entityId, string group, Guid fileId, string mimeType, int displayOrder)
        {
            // The Guid comes from the inherited GuidGenerator rather than from the caller.
            var attachment = new Attachment(GuidGenerator.Create(), name, description, entityType, entityId, group, fileId, mimeType, displayOrder);

            // Called without autoSave, so the insert is written when the surrounding unit of work
            // completes.
            return await _attachmentRepository.InsertAsync(attachment);
        }

        public virtual async Task<Attachment> UpdateAsync(Guid id, string name, string description, string entityType, Guid entityId, string group, Guid fileId, string mimeType, int displayOrder, string concurrencyStamp = null)
        {
            // ABP's GetAsync throws EntityNotFoundException when no row has this id, and
            // soft-deleted rows are not found.
            var attachment = await _attachmentRepository.GetAsync(id);

            // Every field is replaced, so a caller that wants to keep a value must pass its
            // current value back.
            attachment.Name = name;
            attachment.Description = description;
            attachment.EntityType = entityType;
            attachment.EntityId = entityId;
            attachment.Group = group;
            attachment.FileId = fileId;
            attachment.MimeType = mimeType;
            attachment.DisplayOrder = displayOrder;

            // When a stamp is given, it replaces the loaded one, and a stale stamp makes the save
            // fail as a concurrency conflict. With null, the loaded stamp stays in place and no
            // conflict is detected.
            attachment.SetConcurrencyStampIfNotNull(concurrencyStamp);
            return await _attachmentRepository.UpdateAsync(attachment);
        }
    }
}
