/*
 * Exposes attachments under api/app/attachments, forwarding every action to IAttachmentsAppService
 * and returning its task. Besides create, read, update and delete, it serves the list as an Excel
 * file and returns a download token.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Volo.Abp.Content;
using Zaltavan.School.Attachments;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Controllers.Attachments
{
    [RemoteService]
    [Area("app")]
    [ControllerName("Attachment")]
    [Route("api/app/attachments")]
    public class AttachmentController : AbpController, IAttachmentsAppService
    {
        protected IAttachmentsAppService _attachmentsAppService;

        public AttachmentController(IAttachmentsAppService attachmentsAppService)
        {
            _attachmentsAppService = attachmentsAppService;
        }

        /// <summary>
        /// GET on the base path returns a paged list. The as-excel-file and download-token literals
        /// are matched before "{id}", so they are not read as ids.
        /// </summary>
        [HttpGet]
        public virtual Task<PagedResultDto<AttachmentDto>> GetListAsync(GetAttachmentsInput input)
        {
            return _attachmentsAppService.GetListAsync(input);
        }

        [HttpGet]
        [Route("{id}")]
        public virtual Task<AttachmentDto> GetAsync(Guid id)
        {
            return _attachmentsAppService.GetAsync(id);
        }

        [HttpPost]
        public virtual Task<AttachmentDto> CreateAsync(AttachmentCreateDto input)
        {
            return _attachmentsAppService.CreateAsync(input);
        }

        [HttpPut]
        [Route("{id}")]
        public virtual Task<AttachmentDto> UpdateAsync(Guid id, AttachmentUpdateDto input)
        {
            return _attachmentsAppService.UpdateAsync(id, input);
        }

        [HttpDelete]
        [Route("{id}")]
        public virtual Task DeleteAsync(Guid id)
        {
            return _attachmentsAppService.DeleteAsync(id);
        }

        /// <summary>
        /// Returns IRemoteStreamContent, which ABP writes to the response as a file stream instead
        /// of serializing it as JSON. The filter fields arrive in AttachmentExcelDownloadDto.
        /// </summary>
        [HttpGet]
        [Route("as-excel-file")]
        public virtual Task<IRemoteStreamContent> GetListAsExcelFileAsync(AttachmentExcelDownloadDto input)
        {
            return _attachmentsAppService.GetListAsExcelFileAsync(input);
        }

        /// <summary>
        /// Takes no input and returns the token the service issues as a DownloadTokenResultDto.
        /// </summary>
        [HttpGet]
        [Route("download-token")]
        public virtual Task<DownloadTokenResultDto> GetDownloadTokenAsync()
        {
            return _attachmentsAppService.GetDownloadTokenAsync();
        }
    }
}
