/*
 * Runs create, filter, update and delete over three simple entities in turn: school units, class
 * categories and buildings. Each block posts a few rows and checks that range filters, partial
 * text filters and sorting pick the right ones. It then updates one row, reads it back and deletes
 * it. The prefixes "unit-", "cat-" and "bld-" keep the filters away from rows left by other tests
 * in the shared database.
 */
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zaltavan.School.Buildings;
using Zaltavan.School.Classes;
using Zaltavan.School.Schools;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class SchoolUnitsTests(SchoolApiFactory factory)
{
    [Fact]
    public async Task School_units_class_categories_and_buildings_go_through_crud_with_filters()
    {
        var client = factory.Client();
        const string units = "api/app/school-units", categories = "api/app/class-categories", buildings = "api/app/buildings";

        foreach (var (name, order) in new[] { ("unit-north", 1), ("unit-south", 2), ("unit-east", 3) })
        {
            await client.PostAsJsonAsync(units, new SchoolUnitCreateDto { Name = name, FullName = name + " campus", DisplayOrder = order });
        }
        // fullName=campus matches all three units, displayOrderMax=2 drops unit-east, and
        // descending order puts unit-south first.
        var unitPage = await client.GetFromJsonAsync<PagedResultDto<SchoolUnitDto>>($"{units}?fullName=campus&displayOrderMax=2&sorting=DisplayOrder desc");
        Assert.Equal(["unit-south", "unit-north"], new[] { unitPage.Items[0].Name, unitPage.Items[1].Name });
        var south = unitPage.Items[0];
        // The new display order of 9 is not checked; only the changed full name is read back.
        await client.PutAsJsonAsync($"{units}/{south.Id}", new SchoolUnitUpdateDto { Name = "unit-south", FullName = "Southern campus", DisplayOrder = 9 });
        Assert.Equal("Southern campus", (await client.GetFromJsonAsync<SchoolUnitDto>($"{units}/{south.Id}")).FullName);
        await client.DeleteAsync($"{units}/{south.Id}");
        // After the delete, two units still match the prefix.
        Assert.Equal(2, (await client.GetFromJsonAsync<PagedResultDto<SchoolUnitDto>>($"{units}?filterText=unit-")).TotalCount);

        var art = await (await client.PostAsJsonAsync(categories, new ClassCategoryCreateDto { Name = "cat-art", DisplayName = "Art", DisplayOrder = 1 })).Content.ReadFromJsonAsync<ClassCategoryDto>();
        await client.PostAsJsonAsync(categories, new ClassCategoryCreateDto { Name = "cat-music", DisplayName = "Music", DisplayOrder = 2 });
        // displayName=Mus matches part of "Music", so this filter works on substrings and leaves
        // out "Art".
        Assert.Equal("cat-music", Assert.Single((await client.GetFromJsonAsync<PagedResultDto<ClassCategoryDto>>($"{categories}?name=cat-&displayName=Mus")).Items).Name);
        await client.PutAsJsonAsync($"{categories}/{art.Id}", new ClassCategoryUpdateDto { Name = "cat-art", DisplayName = "Fine art", DisplayOrder = 1 });
        Assert.Equal("Fine art", (await client.GetFromJsonAsync<ClassCategoryDto>($"{categories}/{art.Id}")).DisplayName);
        await client.DeleteAsync($"{categories}/{art.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{categories}/{art.Id}")).StatusCode);

        var hall = await (await client.PostAsJsonAsync(buildings, new BuildingCreateDto { Name = "bld-hall", Storey = 6, Location = "East gate", State = "Open", UsageType = "Dormitory" })).Content.ReadFromJsonAsync<BuildingDto>();
        await client.PostAsJsonAsync(buildings, new BuildingCreateDto { Name = "bld-lab", Storey = 2, Location = "West gate", State = "Open", UsageType = "Teaching" });
        // storeyMin=3 drops the two-storey lab, and usageType=Dorm matches part of "Dormitory".
        Assert.Equal("bld-hall", Assert.Single((await client.GetFromJsonAsync<PagedResultDto<BuildingDto>>($"{buildings}?filterText=bld-&storeyMin=3&usageType=Dorm")).Items).Name);
        Assert.Equal(2, (await client.GetFromJsonAsync<PagedResultDto<BuildingDto>>($"{buildings}?state=Open&name=bld-")).TotalCount);
        var closed = await client.PutAsJsonAsync($"{buildings}/{hall.Id}", new BuildingUpdateDto { Name = "bld-hall", Storey = 6, Location = "East gate", State = "Closed", UsageType = "Dormitory" });
        // The PUT response itself already carries the updated state.
        Assert.Equal("Closed", (await closed.Content.ReadFromJsonAsync<BuildingDto>()).State);
        await client.DeleteAsync($"{buildings}/{hall.Id}");
        Assert.Equal("bld-lab", Assert.Single((await client.GetFromJsonAsync<PagedResultDto<BuildingDto>>($"{buildings}?filterText=bld-")).Items).Name);
    }
}
