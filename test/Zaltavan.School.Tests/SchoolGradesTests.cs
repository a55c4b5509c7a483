/*
 * Checks the school grade endpoints end to end. Four grades are created across two stages, then
 * listed with filters and sorting and updated under optimistic concurrency. They are removed with
 * each of the three delete routes: by id, by a list of ids and by a stage filter. The closing
 * count expects the table to be empty, so the test depends on no other test leaving grades behind.
 */
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zaltavan.School.SchoolGrades;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class SchoolGradesTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/school-grades";

    [Fact]
    public async Task School_grades_go_through_list_get_create_update_and_the_three_deletes()
    {
        var client = factory.Client();
        async Task<SchoolGradeDto> Create(string name, int sequence, string stage) => await (await client.PostAsJsonAsync(Url,
            new SchoolGradeCreateDto { Name = name, ProcessSequence = sequence, Stage = stage, Group = "g" })).Content.ReadFromJsonAsync<SchoolGradeDto>();
        var first = await Create("Grade 1", 1, "Primary");
        var second = await Create("Grade 2", 2, "Primary");
        var seventh = await Create("Grade 7", 7, "Middle");
        await Create("Grade 8", 8, "Middle");

        var primary = await client.GetFromJsonAsync<PagedResultDto<SchoolGradeDto>>($"{Url}?stage=Primary&sorting=ProcessSequence desc");
        Assert.Equal(["Grade 2", "Grade 1"], primary.Items is var items ? new[] { items[0].Name, items[1].Name } : null);
        // Only Grade 8 has a process sequence of 8 or more.
        Assert.Equal(1, (await client.GetFromJsonAsync<PagedResultDto<SchoolGradeDto>>($"{Url}?processSequenceMin=8")).TotalCount);

        var update = new SchoolGradeUpdateDto { Name = "Grade 7a", ProcessSequence = 7, Stage = "Middle", ConcurrencyStamp = seventh.ConcurrencyStamp };
        Assert.Equal("Grade 7a", (await (await client.PutAsJsonAsync($"{Url}/{seventh.Id}", update)).Content.ReadFromJsonAsync<SchoolGradeDto>()).Name);
        // Sending the same update again reuses a ConcurrencyStamp that the first update made
        // stale, which the server rejects with 409.
        Assert.Equal(HttpStatusCode.Conflict, (await client.PutAsJsonAsync($"{Url}/{seventh.Id}", update)).StatusCode);
        Assert.Equal("Grade 7a", (await client.GetFromJsonAsync<SchoolGradeDto>($"{Url}/{seventh.Id}")).Name);

        await client.DeleteAsync($"{Url}/{first.Id}");
        // Removes the grades whose ids are given in the schoolgradeIds query list.
        await client.DeleteAsync($"{Url}?schoolgradeIds={second.Id}");
        Assert.Equal(0, (await client.GetFromJsonAsync<PagedResultDto<SchoolGradeDto>>($"{Url}?stage=Primary")).TotalCount);
        // Deletes every grade matching the filter, here the two middle-stage ones.
        await client.DeleteAsync($"{Url}/all?stage=Middle");
        Assert.Equal(0, (await client.GetFromJsonAsync<PagedResultDto<SchoolGradeDto>>(Url)).TotalCount);
    }
}
