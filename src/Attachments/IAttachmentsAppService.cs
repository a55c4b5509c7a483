/*
 * Application service contract for attachments: paged listing, single read, create, update,
 * delete, and a spreadsheet export backed by a download token.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Content;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Attachments
{
    public interface IAttachmentsAppService : IApplicationService
    {
        Task<PagedResultDto<AttachmentDto>> GetListAsync(GetAttachmentsInput input);
        Task<AttachmentDto> GetAsync(Guid id);
        Task DeleteAsync(Guid id);
        Task<AttachmentDto> CreateAsync(AttachmentCreateDto input);
        Task<AttachmentDto> UpdateAsync(Guid id, AttachmentUpdateDto input);
        /// <summary>
        /// Its input carries a DownloadToken string beside the list filters.
        /// </summary>
        Task<IRemoteStreamContent> GetListAsExcelFileAsync(AttachmentExcelDownloadDto input);
        /// <summary>
        /// Returns a DownloadTokenResultDto. The export input has a matching DownloadToken field.
        /// </summary>
        Task<DownloadTokenResultDto> GetDownloadTokenAsync();
    }
}
