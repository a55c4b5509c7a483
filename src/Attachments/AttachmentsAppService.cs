/*
 * Manages attachments. Reads go through the repository, while create and update are handed to
 * AttachmentManager with the individual field values. Excel export happens in two calls.
 * GetDownloadTokenAsync, which requires the attachments permission, stores a fresh token in the
 * distributed cache for 30 seconds. GetListAsExcelFileAsync allows anonymous callers but only
 * proceeds when the token it receives is still in the cache. It then writes every matching
 * attachment to an in-memory .xlsx stream.
 */
using Microsoft.AspNetCore.Authorization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Dynamic.Core;
using Zaltavan.School.Attachments;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Content;
using Volo.Abp.Domain.Repositories;
using MiniExcelLibs;
using Microsoft.Extensions.Caching.Distributed;
using Volo.Abp.Caching;
using Volo.Abp.Authorization;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Attachments
{
    /// <summary>
    /// Not exposed as an automatic HTTP API. The class policy applies to every method except those
    /// marked AllowAnonymous.
    /// </summary>
    [RemoteService(IsEnabled = false)]
    [Authorize("School.Attachments")]
    public class AttachmentsAppService : ApplicationService, IAttachmentsAppService
    {
        private readonly IDistributedCache<AttachmentExcelDownloadTokenCacheItem, string> _excelDownloadTokenCache;
        private readonly Zaltavan.School.Attachments.IAttachmentRepository _attachmentRepository;
        private readonly Zaltavan.School.Attachments.AttachmentManager _attachmentManager;
        public AttachmentsAppService(IAttachmentRepository attachmentRepository, AttachmentManager attachmentManager, IDistributedCache<AttachmentExcelDownloadTokenCacheItem, string> excelDownloadTokenCache)
        {
            _excelDownloadTokenCache = excelDownloadTokenCache;
            _attachmentRepository = attachmentRepository;
            _attachmentManager = attachmentManager;

        }

        public virtual async Task<PagedResultDto<AttachmentDto>> GetListAsync(GetAttachmentsInput input)
        {
            // Count and list share every filter, including the DisplayOrder range, so TotalCount
            // matches the full filtered set.
            var totalCount = await _attachmentRepository.GetCountAsync(input.FilterText, input.Name, input.Description, input.EntityType, input.EntityId, input.Group, input.FileId, input.MimeType, input.DisplayOrderMin, input.DisplayOrderMax);
            var items = await _attachmentRepository.GetListAsync(input.FilterText, input.Name, input.Description, input.EntityType, input.EntityId, input.Group, input.FileId, input.MimeType, input.DisplayOrderMin, input.DisplayOrderMax, input.Sorting, input.MaxResultCount, input.SkipCount);

            return new PagedResultDto<AttachmentDto>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Attachment>, List<AttachmentDto>>(items)
            };
        }

        public virtual async Task<AttachmentDto> GetAsync(Guid id)
        {
            return ObjectMapper.Map<Attachment, AttachmentDto>(await _attachmentRepository.GetAsync(id));
        }

        [Authorize("School.Attachments.Delete")]
        public virtual async Task DeleteAsync(Guid id)
        {
            await _attachmentRepository.DeleteAsync(id);
        }

        [Authorize("School.Attachments.Create")]
        public virtual async Task<AttachmentDto> CreateAsync(AttachmentCreateDto input)
        {

            // The manager builds and persists the entity from the separate fields instead of a
            // DTO-to-entity mapping.
            var attachment = await _attachmentManager.CreateAsync(
            input.Name, input.Description, input.EntityType, input.EntityId, input.Group, input.FileId, input.MimeType, input.DisplayOrder);

            return ObjectMapper.Map<Attachment, AttachmentDto>(attachment);
        }

        [Authorize("School.Attachments.Edit")]
        public virtual async Task<AttachmentDto> UpdateAsync(Guid id, AttachmentUpdateDto input)
        {

            // The ConcurrencyStamp the client last read is passed along with the new values and
            // the id of the attachment to change.
            var attachment = await _attachmentManager.UpdateAsync(
            id,
            input.Name, input.Description, input.EntityType, input.EntityId, input.Group, input.FileId, input.MimeType, input.DisplayOrder, input.ConcurrencyStamp
            );
            return ObjectMapper.Map<Attachment, AttachmentDto>(attachment);
        }

        /// <summary>
        /// AllowAnonymous lifts the class-level permission so a plain download link can work. The
        /// cached download token takes the place of that check.
        /// </summary>
        [AllowAnonymous]
        public virtual async Task<IRemoteStreamContent> GetListAsExcelFileAsync(AttachmentExcelDownloadDto input)
        {
            var downloadToken = await this._excelDownloadTokenCache.GetAsync(input.DownloadToken);
            // A token that expired, was never issued, or does not equal the cached value is
            // rejected. A valid token is not removed here, so it keeps working until its 30
            // seconds run out.
            if (downloadToken == null || input.DownloadToken != downloadToken.Token)
            {
                throw new AbpAuthorizationException("Invalid download token: " + input.DownloadToken);
            }

            // Passing null sorting, int.MaxValue as the page size and 0 as the skip count exports
            // all matching rows in one query.
            var attachments = await _attachmentRepository.GetListAsync(input.FilterText, input.Name, input.Description, input.EntityType, input.EntityId, input.Group, input.FileId, input.MimeType, input.DisplayOrderMin, input.DisplayOrderMax, null, int.MaxValue, 0);

            var memoryStream = new MemoryStream();
            // MiniExcel writes the mapped rows into the stream, leaving its position at the end.
            await memoryStream.SaveAsAsync(ObjectMapper.Map<List<Attachment>, List<AttachmentExcelDto>>(attachments));
            // Rewinding is needed so the reader starts at the first byte; otherwise the download
            // would be empty.
            memoryStream.Seek(0, SeekOrigin.Begin);

            // The stream is not disposed here, because the returned content owns it and reads from
            // it.
            return new RemoteStreamContent(memoryStream, "Attachments.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        }

        public async Task<DownloadTokenResultDto> GetDownloadTokenAsync()
        {
            // The "N" format gives 32 hex digits with no hyphens, which is convenient to put in a
            // query string.
            var token = Guid.NewGuid().ToString("N");

            // The token serves both as the cache key and as the stored value. The export compares
            // the two, and the absolute 30-second expiry bounds how long a link stays usable.
            await _excelDownloadTokenCache.SetAsync(
                token,
                new AttachmentExcelDownloadTokenCacheItem { Token = token },
                new DistributedCacheEntryOptions
                {
                    AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(30)
                });

            return new DownloadTokenResultDto
            {
                Token = token
            };
        }
    }
}
