/*
 * Exercises the follow-status endpoints over HTTP. It creates three statuses, lists them with
 * name, pre-selection and sort filters, then renames one, checks it and deletes it until a read
 * returns 404.
 */
using System.Linq;
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zaltavan.School.Follows;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class FollowStatusesTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/follow-statuses";

    [Fact]
    public async Task Follow_statuses_are_created_listed_with_filters_updated_and_deleted()
    {
        var client = factory.Client();
        var open = await (await client.PostAsJsonAsync(Url, new FollowStatusCreateDto { Name = "fs-open", IsPreSelected = true, DisplayOrder = 1 })).Content.ReadFromJsonAsync<FollowStatusDto>();
        await client.PostAsJsonAsync(Url, new FollowStatusCreateDto { Name = "fs-done", DisplayOrder = 2 });
        await client.PostAsJsonAsync(Url, new FollowStatusCreateDto { Name = "fs-lost", DisplayOrder = 3 });

        // Only fs-open was created with IsPreSelected true. So isPreSelected=false leaves fs-done
        // and fs-lost (TotalCount 2), and "Name desc" puts fs-lost before fs-done.
        var page = await client.GetFromJsonAsync<PagedResultDto<FollowStatusDto>>($"{Url}?name=fs-&isPreSelected=false&sorting=Name desc");
        Assert.Equal(2, page.TotalCount);
        Assert.Equal(new[] { "fs-lost", "fs-done" }, page.Items.Select(x => x.Name));
        Assert.Equal("fs-open", Assert.Single((await client.GetFromJsonAsync<PagedResultDto<FollowStatusDto>>($"{Url}?filterText=fs-&isPreSelected=true")).Items).Name);

        // The update DTO leaves out IsPreSelected, so it is sent as false. The check below expects
        // the flag to change from true to false rather than keep its old value.
        await client.PutAsJsonAsync($"{Url}/{open.Id}", new FollowStatusUpdateDto { Name = "fs-opened", DisplayOrder = 1 });
        var got = await client.GetFromJsonAsync<FollowStatusDto>($"{Url}/{open.Id}");
        Assert.Equal(("fs-opened", false), (got.Name, got.IsPreSelected));
        await client.DeleteAsync($"{Url}/{open.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Url}/{open.Id}")).StatusCode);
    }
}
