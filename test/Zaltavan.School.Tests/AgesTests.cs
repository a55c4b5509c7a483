/*
 * Drives the age endpoints over HTTP and checks the results: filtered, sorted and paged listing,
 * reading by id, updates guarded by a concurrency stamp, three ways of deleting, and the status
 * codes for callers who are anonymous, mistyped or lack a grant. Every row gets a prefix unique to
 * its test and each list call filters on it, so rows that other tests write through the same
 * factory do not shift the counts.
 */
using System;
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zaltavan.School.Ages;

namespace Zaltavan.School.Tests;

/// <summary>
/// The xUnit "api" collection gives every class in it the same SchoolApiFactory and keeps those
/// classes from running in parallel.
/// </summary>
[Collection("api")]
public class AgesTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/ages";

    [Fact]
    public async Task Ages_are_listed_with_filters_sorting_and_paging_and_updated_with_a_fresh_stamp_only()
    {
        var client = factory.Client();
        var six = await (await client.PostAsJsonAsync(Url, new AgeCreateDto { Name = "age-list-six", Value = 6 })).Content.ReadFromJsonAsync<AgeDto>();
        await client.PostAsJsonAsync(Url, new AgeCreateDto { Name = "age-list-seven", Value = 7 });
        await client.PostAsJsonAsync(Url, new AgeCreateDto { Name = "age-list-eight", Value = 8 });

        // Worked trace: valueMin=7 drops six and keeps seven and eight, so TotalCount is 2. Sorted
        // descending they are eight, seven, and skipping one with a page size of one leaves seven.
        var page = await client.GetFromJsonAsync<PagedResultDto<AgeDto>>($"{Url}?filterText=age-list&valueMin=7&sorting=Value desc&maxResultCount=1&skipCount=1");
        Assert.Equal(2, page.TotalCount);
        Assert.Equal("age-list-seven", Assert.Single(page.Items).Name);
        Assert.Equal(6, (await client.GetFromJsonAsync<AgeDto>($"{Url}/{six.Id}")).Value);

        var updated = await (await client.PutAsJsonAsync($"{Url}/{six.Id}", new AgeUpdateDto { Name = "age-list-six", Value = 15, ConcurrencyStamp = six.ConcurrencyStamp })).Content.ReadFromJsonAsync<AgeDto>();
        // Each successful update returns a new stamp, so this second edit has to send the stamp
        // from the first update's response.
        var again = await client.PutAsJsonAsync($"{Url}/{six.Id}", new AgeUpdateDto { Name = "age-list-six", Value = 16, ConcurrencyStamp = updated.ConcurrencyStamp });
        Assert.Equal(16, (await again.Content.ReadFromJsonAsync<AgeDto>()).Value);
        // This reuses the stamp read at creation, which two updates have since made stale, so the
        // server answers 409 and the value stays 16.
        var stale = await client.PutAsJsonAsync($"{Url}/{six.Id}", new AgeUpdateDto { Name = "age-list-six", Value = 26, ConcurrencyStamp = six.ConcurrencyStamp });
        Assert.Equal(HttpStatusCode.Conflict, stale.StatusCode);
        Assert.Equal(16, (await client.GetFromJsonAsync<AgeDto>($"{Url}/{six.Id}")).Value);
    }

    [Fact]
    public async Task Ages_are_deleted_one_by_ids_and_all_matching_a_filter()
    {
        var client = factory.Client();
        // Returns the new row's id. Every row gets Value 1 because only the names matter to the
        // deletes.
        async Task<Guid> Create(string name) => (await (await client.PostAsJsonAsync(Url, new AgeCreateDto { Name = name, Value = 1 })).Content.ReadFromJsonAsync<AgeDto>()).Id;
        var one = await Create("age-del-one");
        var two = await Create("age-del-two");
        var three = await Create("age-del-three");
        await Create("age-del-keep");
        await Create("age-gone-a");
        await Create("age-gone-b");

        await client.DeleteAsync($"{Url}/{one}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Url}/{one}")).StatusCode);
        // Bulk delete takes each id as a repeated ageIds query parameter.
        await client.DeleteAsync($"{Url}?ageIds={two}&ageIds={three}");
        // Deletes every row whose name matches the filter, here both age-gone rows.
        await client.DeleteAsync($"{Url}/all?name=age-gone");

        // The delete responses are not checked. This list shows that only the row outside all
        // three deletes is left.
        Assert.Equal("age-del-keep", Assert.Single((await client.GetFromJsonAsync<PagedResultDto<AgeDto>>($"{Url}?filterText=age-del")).Items).Name);
        Assert.Equal(0, (await client.GetFromJsonAsync<PagedResultDto<AgeDto>>($"{Url}?filterText=age-gone")).TotalCount);
    }

    [Fact]
    public async Task Anonymous_callers_get_401_and_callers_without_the_grant_get_403()
    {
        Assert.Equal(HttpStatusCode.Unauthorized, (await factory.Client(null).GetAsync(Url)).StatusCode);
        // A known user with a wrong password gets 401, the same as an anonymous call, not 403.
        Assert.Equal(HttpStatusCode.Unauthorized, (await factory.Client("admin", "wrong").GetAsync(Url)).StatusCode);
        var reader = factory.Client("reader");
        Assert.Equal(HttpStatusCode.OK, (await reader.GetAsync(Url)).StatusCode);
        // The reader grant allows listing ages but not creating them or listing school grades.
        Assert.Equal(HttpStatusCode.Forbidden, (await reader.PostAsJsonAsync(Url, new AgeCreateDto { Name = "age-forbidden", Value = 1 })).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await reader.GetAsync("api/app/school-grades")).StatusCode);
    }
}
