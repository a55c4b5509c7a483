/*
 * Puts three bytes into the temp file cache under a file token. It then fetches them through both
 * temp-file endpoints, once as a JSON DTO and once as a raw stream, passing the same name, type
 * and token in the query.
 */
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Zaltavan.School.Shared;
using Zaltavan.School.Storage;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class TempFileTests(SchoolApiFactory factory)
{
    [Fact]
    public async Task Bytes_put_under_a_token_download_as_bytes_and_as_a_stream()
    {
        var file = new FileDto("report.txt", "text/plain");
        // The cache entry is keyed by the token the DTO carries, and the query below sends that
        // same token so the endpoints can find the bytes.
        await factory.InScopeAsync(sp => sp.GetRequiredService<ITempFileCacheManager>().SetFileAsync(file.FileToken, [1, 2, 3]));
        var query = $"fileName={file.FileName}&fileType={file.FileType}&fileToken={file.FileToken}";
        var client = factory.Client(null);

        var bytes = await client.GetFromJsonAsync<FileDownloadDto>($"api/app/temp-files/bytes?{query}");
        Assert.Equal(("report.txt", "text/plain"), (bytes.FileName, bytes.MimeType));
        Assert.Equal([1, 2, 3], bytes.Content);

        // The stream is checked through its HTTP headers. The media type should match fileType and
        // the content-disposition name should match fileName.
        var stream = await client.GetAsync($"api/app/temp-files/stream?{query}");
        Assert.Equal("text/plain", stream.Content.Headers.ContentType.MediaType);
        Assert.Equal("report.txt", stream.Content.Headers.ContentDisposition.FileName);
        Assert.Equal([1, 2, 3], await stream.Content.ReadAsByteArrayAsync());
    }
}
