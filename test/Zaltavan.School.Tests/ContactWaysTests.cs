/*
 * Drives the contact-way endpoints end to end through the test host's HTTP client. It creates
 * three records, reads them back through a combined filter-and-page query and a text search, then
 * updates one, reads it again and deletes it. Every name starts with "cw-" so the filters pick up
 * only this test's rows in the database shared by the "api" collection.
 */
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zaltavan.School.Contacts;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class ContactWaysTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/contact-ways";

    [Fact]
    public async Task Contact_ways_are_created_listed_with_filters_updated_and_deleted()
    {
        var client = factory.Client();
        var phone = await (await client.PostAsJsonAsync(Url, new ContactWayCreateDto { Name = "cw-phone", DisplayName = "Phone", DisplayOrder = 2 })).Content.ReadFromJsonAsync<ContactWayDto>();
        await client.PostAsJsonAsync(Url, new ContactWayCreateDto { Name = "cw-mail", DisplayName = "Mail", Description = "by post", DisplayOrder = 1 });
        await client.PostAsJsonAsync(Url, new ContactWayCreateDto { Name = "cw-visit", DisplayName = "Visit", DisplayOrder = 3 });

        // Worked case: "cw-" matches all three records. displayOrderMax=2 drops Visit (3), which
        // leaves Mail (1) and Phone (2), so TotalCount is 2. Skipping one and taking one then
        // yields Phone, so the test expects Mail to come first in the default order.
        var page = await client.GetFromJsonAsync<PagedResultDto<ContactWayDto>>($"{Url}?filterText=cw-&displayOrderMax=2&maxResultCount=1&skipCount=1");
        Assert.Equal(2, page.TotalCount);
        Assert.Equal("cw-phone", Assert.Single(page.Items).Name);
        // Only Mail's Description holds "post", so filterText is expected to search descriptions
        // as well as names.
        Assert.Equal("cw-mail", Assert.Single((await client.GetFromJsonAsync<PagedResultDto<ContactWayDto>>($"{Url}?filterText=post")).Items).Name);

        await client.PutAsJsonAsync($"{Url}/{phone.Id}", new ContactWayUpdateDto { Name = "cw-phone", DisplayName = "Telephone", DisplayOrder = 2 });
        Assert.Equal("Telephone", (await client.GetFromJsonAsync<ContactWayDto>($"{Url}/{phone.Id}")).DisplayName);
        await client.DeleteAsync($"{Url}/{phone.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Url}/{phone.Id}")).StatusCode);
    }
}
