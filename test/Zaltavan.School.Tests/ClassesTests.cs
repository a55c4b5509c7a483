/*
 * Runs classes through create, filtered listing with the category joined in, update, plain and
 * navigation reads, and delete. Categories are created first and found through the class
 * endpoint's category lookup.
 */
using System;
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zaltavan.School.Classes;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class ClassesTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/classes";

    [Fact]
    public async Task Classes_go_through_crud_with_filters_and_are_listed_with_their_category()
    {
        var client = factory.Client();
        async Task<ClassCategoryDto> Category(string name) => await (await client.PostAsJsonAsync("api/app/class-categories",
            new ClassCategoryCreateDto { Name = name, DisplayName = name })).Content.ReadFromJsonAsync<ClassCategoryDto>();
        var science = await Category("clscat-science");
        var language = await Category("clscat-language");
        // The filter "clscat-sci" matches only the science category.
        var lookup = await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{Url}/class-category-lookup?filter=clscat-sci");
        Assert.Equal(science.Id, Assert.Single(lookup.Items).Id);
        Assert.Equal("clscat-science", lookup.Items[0].DisplayName);

        async Task<ClassDto> Create(string name, bool active, int order, Guid? categoryId) => await (await client.PostAsJsonAsync(Url,
            new ClassCreateDto { Name = name, Code = name.ToUpper(), DisplayName = name, IsActive = active, DisplayOrder = order, ClassCategoryId = categoryId })).Content.ReadFromJsonAsync<ClassDto>();
        var physics = await Create("cls-physics", true, 1, science.Id);
        await Create("cls-biology", false, 2, science.Id);
        await Create("cls-french", true, 3, language.Id);

        // Of the three cls- classes, biology is inactive. Sorted by DisplayOrder descending, the
        // list therefore holds french (order 3) and then physics (order 1).
        var active = await client.GetFromJsonAsync<PagedResultDto<ClassWithNavigationPropertiesDto>>($"{Url}?filterText=cls-&isActive=true&sorting=Class.DisplayOrder desc");
        Assert.Equal(["cls-french", "cls-physics"], new[] { active.Items[0].Class.Name, active.Items[1].Class.Name });
        Assert.Equal("clscat-language", active.Items[0].ClassCategory.Name);
        // The StudentClass navigation is present even though no students were added.
        Assert.NotNull(active.Items[0].StudentClass);
        // This filter is on category alone, so the inactive biology class counts alongside
        // physics.
        Assert.Equal(2, (await client.GetFromJsonAsync<PagedResultDto<ClassWithNavigationPropertiesDto>>($"{Url}?classCategoryId={science.Id}")).TotalCount);

        // Moves physics to the language category and changes its code and display name, which the
        // next two reads confirm.
        await client.PutAsJsonAsync($"{Url}/{physics.Id}", new ClassUpdateDto { Name = "cls-physics", Code = "PHY", DisplayName = "Physics", IsActive = true, ClassCategoryId = language.Id });
        var moved = await client.GetFromJsonAsync<ClassWithNavigationPropertiesDto>($"{Url}/with-navigation-properties/{physics.Id}");
        Assert.Equal(("PHY", "clscat-language"), (moved.Class.Code, moved.ClassCategory.Name));
        Assert.Equal("Physics", (await client.GetFromJsonAsync<ClassDto>($"{Url}/{physics.Id}")).DisplayName);

        await client.DeleteAsync($"{Url}/{physics.Id}");
        // After the delete, the navigation read returns 404.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Url}/with-navigation-properties/{physics.Id}")).StatusCode);
    }
}
