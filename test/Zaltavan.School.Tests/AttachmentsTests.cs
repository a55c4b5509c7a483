/*
 * Checks the attachment endpoints over HTTP: listing narrowed by owning entity and minimum display
 * order, updates that need the current concurrency stamp, deletion, and an Excel export. The
 * export is fetched without credentials using a download token and is read back with MiniExcel to
 * compare its rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using MiniExcelLibs;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zaltavan.School.Attachments;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class AttachmentsTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/attachments";

    /// <summary>
    /// Builds a PNG attachment for the given owner with a fresh random FileId. Only the name, owner
    /// id and display order vary between calls.
    /// </summary>
    private static AttachmentCreateDto New(string name, Guid entityId, int order) =>
        new() { Name = name, EntityType = "Student", EntityId = entityId, Group = "photos", FileId = Guid.NewGuid(), MimeType = "image/png", DisplayOrder = order };

    [Fact]
    public async Task Attachments_are_listed_with_filters_and_edited_with_a_fresh_stamp_only()
    {
        var client = factory.Client();
        var student = Guid.NewGuid();
        var first = await (await client.PostAsJsonAsync(Url, New("att-a.png", student, 1))).Content.ReadFromJsonAsync<AttachmentDto>();
        await client.PostAsJsonAsync(Url, New("att-b.png", student, 2));
        await client.PostAsJsonAsync(Url, New("att-c.png", student, 3));
        await client.PostAsJsonAsync(Url, New("att-other.png", Guid.NewGuid(), 2));

        // Worked trace: the student owns orders 1, 2 and 3, while the other order-2 row belongs to
        // another entity. So displayOrderMin=2 keeps b and c (total 2), and sorted descending with
        // a page of one, c comes first.
        var page = await client.GetFromJsonAsync<PagedResultDto<AttachmentDto>>($"{Url}?entityId={student}&displayOrderMin=2&sorting=DisplayOrder desc&maxResultCount=1");
        Assert.Equal(2, page.TotalCount);
        Assert.Equal("att-c.png", Assert.Single(page.Items).Name);

        var edit = new AttachmentUpdateDto { Name = "att-a2.png", EntityType = "Student", EntityId = student, FileId = first.FileId, MimeType = "image/png", DisplayOrder = 9, ConcurrencyStamp = first.ConcurrencyStamp };
        Assert.Equal("att-a2.png", (await (await client.PutAsJsonAsync($"{Url}/{first.Id}", edit)).Content.ReadFromJsonAsync<AttachmentDto>()).Name);
        // Sending the same DTO again reuses the stamp that the first update replaced, so the
        // server answers 409 and DisplayOrder stays 9.
        Assert.Equal(HttpStatusCode.Conflict, (await client.PutAsJsonAsync($"{Url}/{first.Id}", edit)).StatusCode);
        Assert.Equal(9, (await client.GetFromJsonAsync<AttachmentDto>($"{Url}/{first.Id}")).DisplayOrder);

        await client.DeleteAsync($"{Url}/{first.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Url}/{first.Id}")).StatusCode);
    }

    [Fact]
    public async Task The_excel_list_downloads_with_a_token_and_is_refused_without_one()
    {
        var client = factory.Client();
        var staff = Guid.NewGuid();
        await client.PostAsJsonAsync(Url, New("xls-one.pdf", staff, 1));
        await client.PostAsJsonAsync(Url, New("xls-two.pdf", staff, 2));

        // The token is issued only to a signed-in caller. The file request after it goes out with
        // no credentials and is let through by the token alone.
        var token = (await client.GetFromJsonAsync<DownloadTokenResultDto>($"{Url}/download-token")).Token;
        var file = await factory.Client(null).GetAsync($"{Url}/as-excel-file?downloadToken={token}&entityId={staff}");
        Assert.Equal("Attachments.xlsx", file.Content.Headers.ContentDisposition.FileName);
        // MiniExcel maps the header row onto AttachmentExcelDto properties. The rows come back in
        // the order one, two, and only for the requested entity.
        var rows = new MemoryStream(await file.Content.ReadAsByteArrayAsync()).Query<AttachmentExcelDto>().ToList();
        Assert.Equal(["xls-one.pdf", "xls-two.pdf"], rows.Select(r => r.Name));
        Assert.All(rows, r => Assert.Equal(staff, r.EntityId));

        // A made-up token is refused with 401, the same as asking for a token without signing in.
        Assert.Equal(HttpStatusCode.Unauthorized, (await factory.Client(null).GetAsync($"{Url}/as-excel-file?downloadToken=forged")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await factory.Client(null).GetAsync($"{Url}/download-token")).StatusCode);
    }
}
