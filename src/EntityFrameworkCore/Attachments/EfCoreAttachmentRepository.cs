/*
 * Searches attachments in the school database with optional text, id and display-order filters,
 * sorting by a dynamic property name and paging. There is no join, so the queries start from the
 * base repository's plain queryable. The list and the count share one filter method, so the count
 * is the total behind the paged list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.Attachments;

namespace Zaltavan.School.EntityFrameworkCore.Attachments
{
    /// <summary>
    /// Adds filtered list and count reads for Attachment to the generic repository of the base
    /// class.
    /// </summary>
    public class EfCoreAttachmentRepository : EfCoreRepository<SchoolDbContext, Attachment, Guid>, IAttachmentRepository
    {
        public EfCoreAttachmentRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }

        public virtual async Task<List<Attachment>> GetListAsync(string filterText = null, string name = null, string description = null, string entityType = null,
            Guid? entityId = null, string group = null, Guid? fileId = null, string mimeType = null, int? displayOrderMin = null, int? displayOrderMax = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
        {
            // The filters apply to bare Attachment rows from GetQueryableAsync, as there are no
            // navigation properties to join.
            var query = ApplyFilter(await GetQueryableAsync(), filterText, name, description, entityType, entityId, group, fileId, mimeType, displayOrderMin, displayOrderMax);
            // The element here is Attachment itself, so sort names carry no prefix. The default,
            // nameof(Attachment.DisplayOrder), sorts by display order ascending. A caller might
            // pass "Name desc".
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? nameof(Attachment.DisplayOrder) : sorting);
            // For example, skipCount 0 and maxResultCount 12 return the first twelve attachments
            // under the chosen order.
            return await query.PageBy(skipCount, maxResultCount).ToListAsync();
        }

        public virtual async Task<long> GetCountAsync(string filterText = null, string name = null, string description = null, string entityType = null,
            Guid? entityId = null, string group = null, Guid? fileId = null, string mimeType = null, int? displayOrderMin = null, int? displayOrderMax = null)
        {
            // This is the same filter without ordering or paging, counted as a long.
            return await ApplyFilter(await GetQueryableAsync(), filterText, name, description, entityType, entityId, group, fileId, mimeType, displayOrderMin, displayOrderMax).LongCountAsync();
        }

        protected virtual IQueryable<Attachment> ApplyFilter(IQueryable<Attachment> query, string filterText, string name, string description, string entityType,
            Guid? entityId, string group, Guid? fileId, string mimeType, int? displayOrderMin, int? displayOrderMax)
        {
            // Every given criterion narrows with AND, and blank strings and null values are
            // skipped. The filterText condition passes if any of Name, Description, EntityType,
            // Group or MimeType contains it. entityId and fileId need exact matches. The
            // display-order bounds are inclusive: a min of 2 and a max of 4 keep orders 2, 3 and
            // 4.
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.Description.Contains(filterText) || e.EntityType.Contains(filterText) || e.Group.Contains(filterText) || e.MimeType.Contains(filterText))
                .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
                .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
                .WhereIf(!string.IsNullOrWhiteSpace(entityType), e => e.EntityType.Contains(entityType))
                .WhereIf(entityId.HasValue, e => e.EntityId == entityId)
                .WhereIf(!string.IsNullOrWhiteSpace(group), e => e.Group.Contains(group))
                .WhereIf(fileId.HasValue, e => e.FileId == fileId)
                .WhereIf(!string.IsNullOrWhiteSpace(mimeType), e => e.MimeType.Contains(mimeType))
                .WhereIf(displayOrderMin.HasValue, e => e.DisplayOrder >= displayOrderMin.Value)
                .WhereIf(displayOrderMax.HasValue, e => e.DisplayOrder <= displayOrderMax.Value);
        }
    }
}
