/*
 * Lets clients fetch a file described by a FileDto under api/app/temp-files in one of two forms,
 * both delegated to ITempFileAppService: /bytes returns a FileDownloadDto and /stream returns
 * RemoteStreamContent.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.AspNetCore.Mvc;
using Volo.Abp.Content;
using Zaltavan.School.Shared;
using Zaltavan.School.Storage;

namespace Zaltavan.School.Controllers.Storage
{
    [RemoteService]
    [Area("app")]
    [ControllerName("TempFile")]
    [Route("api/app/temp-files")]
    public class TempFileController : AbpController, ITempFileAppService
    {
        protected ITempFileAppService _tempFileAppService;

        public TempFileController(ITempFileAppService tempFileAppService)
        {
            _tempFileAppService = tempFileAppService;
        }

        /// <summary>
        /// Both actions are GET, so FileDto is bound from query values, and the same values work on
        /// either route.
        /// </summary>
        [HttpGet]
        [Route("bytes")]
        public virtual Task<FileDownloadDto> GetFileWithBytesAsync(FileDto file)
        {
            return _tempFileAppService.GetFileWithBytesAsync(file);
        }

        [HttpGet]
        [Route("stream")]
        public virtual Task<RemoteStreamContent> GetFileWithStreamAsync(FileDto file)
        {
            return _tempFileAppService.GetFileWithStreamAsync(file);
        }
    }
}
