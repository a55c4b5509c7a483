/*
 * Serves files held in a distributed byte cache, keyed by each FileDto's FileToken, either as raw
 * bytes or as a stream. The name and MIME type are taken from the FileDto.
 */
using Volo.Abp.Caching;
using System;
using System.IO;
using System.Threading.Tasks;
using Zaltavan.School.Shared;
using Volo.Abp.Content;

namespace Zaltavan.School.Storage;

public class TempFileAppService : SchoolAppService, ITempFileAppService
{
    private readonly IDistributedCache<byte[]> _cache;

    public TempFileAppService(IDistributedCache<byte[]> cache)
    {
        _cache = cache;
    }

    public async Task<FileDownloadDto> GetFileWithBytesAsync(FileDto file)
    {
        byte[] bytes = await _cache.GetAsync(file.FileToken);

        return new FileDownloadDto
        {
            FileName = file.FileName,
            MimeType = file.FileType,
            Content = bytes
        };
    }

    public async Task<RemoteStreamContent> GetFileWithStreamAsync(FileDto file)
    {
        var bytes = await _cache.GetAsync(file.FileToken);
        // If the cache yields null for the token, the MemoryStream constructor throws
        // ArgumentNullException, whereas the bytes method returns null content.
        var stream = new MemoryStream(bytes);

        return new RemoteStreamContent(
            stream: stream, 
            fileName: file.FileName, 
            contentType: file.FileType);
    }
}
