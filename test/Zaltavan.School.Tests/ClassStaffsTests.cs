/*
 * Checks the class-staff link endpoints: each class and staff pair may exist only once, the list
 * joins in both sides, and updates obey the same pair rule. The lookups offer only active classes
 * and staff who have not quit. The helpers create classes and staff through their own endpoints
 * and return only the ids.
 */
using System;
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zaltavan.School.Classes;
using Zaltavan.School.Shared;
using Zaltavan.School.Staffs;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class ClassStaffsTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/class-staffs";

    /// <summary>
    /// Creates a class whose name doubles as its display name and returns its id. The class is
    /// active unless told otherwise.
    /// </summary>
    private async Task<Guid> ClassAsync(string name, bool active = true) => (await (await factory.Client().PostAsJsonAsync("api/app/classes",
        new ClassCreateDto { Name = name, DisplayName = name, IsActive = active })).Content.ReadFromJsonAsync<ClassDto>()).Id;

    private async Task<Guid> StaffAsync(string fullName, bool quit = false) => (await (await factory.Client().PostAsJsonAsync("api/app/staffs",
        new StaffCreateDto { FullName = fullName, IsQuit = quit })).Content.ReadFromJsonAsync<StaffDto>()).Id;

    [Fact]
    public async Task Staff_are_assigned_to_classes_once_per_pair_listed_with_both_sides_updated_and_deleted()
    {
        var client = factory.Client();
        var (c1, c2, s1, s2) = (await ClassAsync("cst-1A"), await ClassAsync("cst-2B"), await StaffAsync("cst-Lin Tao"), await StaffAsync("cst-Zhou Min"));
        async Task<ClassStaffDto> Assign(Guid c, Guid s, bool adviser, int order) => await (await client.PostAsJsonAsync(Url,
            new ClassStaffCreateDto { ClassId = c, StaffId = s, IsClassAdviser = adviser, DisplayOrder = order, Description = "cst-duty" })).Content.ReadFromJsonAsync<ClassStaffDto>();
        var a1 = await Assign(c1, s1, true, 1);
        var a2 = await Assign(c1, s2, false, 2);
        await Assign(c2, s1, false, 3);

        // Posting the c1 and s1 pair a second time is refused with 403 and the duplicate-pair
        // message.
        var twice = await client.PostAsJsonAsync(Url, new ClassStaffCreateDto { ClassId = c1, StaffId = s1 });
        Assert.Equal(HttpStatusCode.Forbidden, twice.StatusCode);
        Assert.Contains("This Class and Staff pair already exists.", await twice.Content.ReadAsStringAsync());
        // Leaving StaffId out fails validation with the staff-required message. The status is not
        // checked here.
        Assert.Contains("The Staff field is required.", await (await client.PostAsJsonAsync(Url, new ClassStaffCreateDto { ClassId = c1 })).Content.ReadAsStringAsync());

        // Only the two c1 links match. Sorted by display order descending, the s2 link (order 2)
        // comes first.
        var list = await client.GetFromJsonAsync<PagedResultDto<ClassStaffWithNavigationPropertiesDto>>($"{Url}?classId={c1}&sorting=ClassStaff.DisplayOrder desc");
        Assert.Equal(("cst-Zhou Min", "cst-1A"), (list.Items[0].Staff.FullName, list.Items[0].Class.Name));
        Assert.Equal(2, list.TotalCount);
        // The description filter matches all three links, but only a1 is marked as class adviser.
        Assert.Equal(a1.Id, Assert.Single((await client.GetFromJsonAsync<PagedResultDto<ClassStaffWithNavigationPropertiesDto>>($"{Url}?filterText=cst-duty&isClassAdviser=true")).Items).ClassStaff.Id);

        // Moving a2 onto c2 and s1 collides with the third link and is refused. The next call
        // sends a2's own unchanged pair and passes, so a link does not clash with itself.
        Assert.Equal(HttpStatusCode.Forbidden, (await client.PutAsJsonAsync($"{Url}/{a2.Id}", new ClassStaffUpdateDto { ClassId = c2, StaffId = s1 })).StatusCode);
        await client.PutAsJsonAsync($"{Url}/{a2.Id}", new ClassStaffUpdateDto { ClassId = c1, StaffId = s2, IsHeadTeacher = true, Description = "cst-head" });
        var nav = await client.GetFromJsonAsync<ClassStaffWithNavigationPropertiesDto>($"{Url}/with-navigation-properties/{a2.Id}");
        Assert.Equal((true, "cst-head", "cst-Zhou Min"), (nav.ClassStaff.IsHeadTeacher, nav.ClassStaff.Description, nav.Staff.FullName));

        await client.DeleteAsync($"{Url}/{a2.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Url}/{a2.Id}")).StatusCode);
    }

    [Fact]
    public async Task Lookups_offer_active_classes_and_serving_staff()
    {
        var client = factory.Client();
        var open = await ClassAsync("csl-open");
        // The closed class and the staff member who quit exist so the lookups can show that they
        // are left out.
        await ClassAsync("csl-closed", active: false);
        var serving = await StaffAsync("csl-Sun Li");
        await StaffAsync("csl-Gao Yu", quit: true);

        var classes = await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{Url}/class-lookup?filter=csl-");
        Assert.Equal((open, "csl-open"), (Assert.Single(classes.Items).Id, classes.Items[0].DisplayName));
        var staff = await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{Url}/staff-lookup?filter=csl-");
        Assert.Equal((serving, "csl-Sun Li"), (Assert.Single(staff.Items).Id, staff.Items[0].DisplayName));
    }
}
