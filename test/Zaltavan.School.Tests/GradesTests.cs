/*
 * Checks the grade endpoints, including the on-going-grade route, which returns the grade whose
 * date range contains today. Dates are built relative to DateTime.Today, so the past, current and
 * next grades keep those roles whenever the test runs. The test ends by checking that a client for
 * the "reader" user is refused the list.
 */
using System;
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zaltavan.School.Grades;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class GradesTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/grades";

    [Fact]
    public async Task Grades_go_through_list_get_create_update_delete_and_the_ongoing_one_is_the_current_date_range()
    {
        var client = factory.Client();
        var today = DateTime.Today;
        async Task<GradeDto> Create(string name, string code, DateTime begin, DateTime end) => await (await client.PostAsJsonAsync(Url,
            new GradeCreateDto { Name = name, Code = code, DisplayName = name + " class of " + begin.Year, BeginTime = begin, EndTime = end })).Content.ReadFromJsonAsync<GradeDto>();
        var past = await Create("grade-past", "G1", today.AddYears(-2), today.AddYears(-1));
        var current = await Create("grade-now", "G2", today.AddMonths(-3), today.AddMonths(9));
        await Create("grade-next", "G3", today.AddYears(1), today.AddYears(2));

        // endTimeMin=today drops grade-past, which ended a year ago, and leaves two grades. "Code
        // desc" orders G3 before G2, so grade-next comes first.
        var page = await client.GetFromJsonAsync<PagedResultDto<GradeDto>>($"{Url}?filterText=grade-&endTimeMin={today:yyyy-MM-dd}&sorting=Code desc");
        Assert.Equal(2, page.TotalCount);
        Assert.Equal(["grade-next", "grade-now"], new[] { page.Items[0].Name, page.Items[1].Name });
        Assert.Equal("G1", Assert.Single((await client.GetFromJsonAsync<PagedResultDto<GradeDto>>($"{Url}?code=G1")).Items).Code);
        // Only grade-now spans today, from three months back to nine months ahead, so it is the
        // grade returned.
        Assert.Equal(current.Id, (await client.GetFromJsonAsync<GradeDto>($"{Url}/on-going-grade")).Id);

        // The PUT response body already holds the updated grade; the GET after it checks that the
        // change was stored.
        var updated = await client.PutAsJsonAsync($"{Url}/{past.Id}", new GradeUpdateDto { Name = "grade-past", Code = "G1", DisplayName = "renamed", BeginTime = past.BeginTime, EndTime = past.EndTime });
        Assert.Equal("renamed", (await updated.Content.ReadFromJsonAsync<GradeDto>()).DisplayName);
        Assert.Equal("renamed", (await client.GetFromJsonAsync<GradeDto>($"{Url}/{past.Id}")).DisplayName);

        await client.DeleteAsync($"{Url}/{current.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Url}/{current.Id}")).StatusCode);
        // Once the current grade is deleted no grade spans today, and the route answers 204 No
        // Content rather than 404.
        Assert.Equal(HttpStatusCode.NoContent, (await client.GetAsync($"{Url}/on-going-grade")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await factory.Client("reader").GetAsync(Url)).StatusCode);
    }
}
