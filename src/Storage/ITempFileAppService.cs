/*
 * Service contract for fetching a cached temporary file by its FileDto, either as bytes or as a
 * stream.
 */
using System.Threading.Tasks;
using Volo.Abp.Application.Services;
using Volo.Abp.Content;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Storage;

public interface ITempFileAppService : IApplicationService
{
    Task<FileDownloadDto> GetFileWithBytesAsync(FileDto file);
    Task<RemoteStreamContent> GetFileWithStreamAsync(FileDto file);
}
