/*
 * Repository for attachments. It extends the generic ABP repository with a filtered list query and
 * a matching count.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Attachments
{
    public interface IAttachmentRepository : IRepository<Attachment, Guid>
    {
        /// <summary>
        /// Every filter defaults to null. Paging defaults to skipCount 0 and maxResultCount
        /// int.MaxValue, so a call with no arguments asks for the whole list.
        /// </summary>
        Task<List<Attachment>> GetListAsync(string filterText = null, string name = null, string description = null, string entityType = null,
            Guid? entityId = null, string group = null, Guid? fileId = null, string mimeType = null, int? displayOrderMin = null, int? displayOrderMax = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

        /// <summary>
        /// Takes the same filters without sorting or paging, so one page and its total can be
        /// requested with matching arguments.
        /// </summary>
        Task<long> GetCountAsync(string filterText = null, string name = null, string description = null, string entityType = null,
            Guid? entityId = null, string group = null, Guid? fileId = null, string mimeType = null, int? displayOrderMin = null, int? displayOrderMax = null);
    }
}
