/*
 * Round trip for job records: create two, find one by display name, page through the pair, then
 * rename one and delete it.
 */
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zaltavan.School.Staffs;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class JobsTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/jobs";

    [Fact]
    public async Task Jobs_are_created_listed_with_filters_updated_and_deleted()
    {
        var client = factory.Client();
        var teacher = await (await client.PostAsJsonAsync(Url, new JobCreateDto { Name = "job-teacher", DisplayName = "Teacher", DisplayOrder = 1 })).Content.ReadFromJsonAsync<JobDto>();
        await client.PostAsJsonAsync(Url, new JobCreateDto { Name = "job-cook", DisplayName = "Cook", DisplayOrder = 2 });

        Assert.Equal("job-cook", Assert.Single((await client.GetFromJsonAsync<PagedResultDto<JobDto>>($"{Url}?displayName=Cook")).Items).Name);
        // Sorting by DisplayOrder descending puts job-cook (2) first. maxResultCount=1 returns
        // only that item, while TotalCount still counts both matches.
        var page = await client.GetFromJsonAsync<PagedResultDto<JobDto>>($"{Url}?filterText=job-&sorting=DisplayOrder desc&maxResultCount=1");
        Assert.Equal((2, "job-cook"), (page.TotalCount, Assert.Single(page.Items).Name));

        // The PUT sends every field with Name and DisplayOrder unchanged, so only DisplayName
        // differs.
        await client.PutAsJsonAsync($"{Url}/{teacher.Id}", new JobUpdateDto { Name = "job-teacher", DisplayName = "Head teacher", DisplayOrder = 1 });
        Assert.Equal("Head teacher", (await client.GetFromJsonAsync<JobDto>($"{Url}/{teacher.Id}")).DisplayName);
        await client.DeleteAsync($"{Url}/{teacher.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Url}/{teacher.Id}")).StatusCode);
    }
}
