/*
 * Runs the same create, filter, update and delete round trip for follow-up ways, with filters on
 * name, minimum display order and description.
 */
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zaltavan.School.Follows;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class FollowUpWaysTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/follow-up-ways";

    [Fact]
    public async Task Follow_up_ways_are_created_listed_with_filters_updated_and_deleted()
    {
        var client = factory.Client();
        var call = await (await client.PostAsJsonAsync(Url, new FollowUpWayCreateDto { Name = "fw-call", Description = "phone call", DisplayOrder = 5 })).Content.ReadFromJsonAsync<FollowUpWayDto>();
        await client.PostAsJsonAsync(Url, new FollowUpWayCreateDto { Name = "fw-meet", Description = "meeting", DisplayOrder = 6 });

        // displayOrderMin=6 keeps fw-meet (6) and drops fw-call (5).
        var page = await client.GetFromJsonAsync<PagedResultDto<FollowUpWayDto>>($"{Url}?name=fw-&displayOrderMin=6");
        Assert.Equal("fw-meet", Assert.Single(page.Items).Name);
        // "phone" appears only in fw-call's description, so the description filter must return
        // that single record.
        Assert.Equal("fw-call", Assert.Single((await client.GetFromJsonAsync<PagedResultDto<FollowUpWayDto>>($"{Url}?description=phone")).Items).Name);

        await client.PutAsJsonAsync($"{Url}/{call.Id}", new FollowUpWayUpdateDto { Name = "fw-call", Description = "video call", DisplayOrder = 5 });
        Assert.Equal("video call", (await client.GetFromJsonAsync<FollowUpWayDto>($"{Url}/{call.Id}")).Description);
        await client.DeleteAsync($"{Url}/{call.Id}");
        // After the delete only fw-meet is left under the "fw-" prefix, so the total falls from 2
        // to 1.
        Assert.Equal(1, (await client.GetFromJsonAsync<PagedResultDto<FollowUpWayDto>>($"{Url}?filterText=fw-")).TotalCount);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Url}/{call.Id}")).StatusCode);
    }
}
