/*
 * Runs pay-unit categories through create, filtered listing, validation, update and delete over
 * HTTP, using names prefixed "puc-" so the filtered counts see only rows this test made.
 */
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zaltavan.School.Salaries;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class PayUnitCategoriesTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/pay-unit-categories";

    [Fact]
    public async Task Pay_unit_categories_are_created_listed_with_filters_updated_and_deleted()
    {
        var client = factory.Client();
        var bonus = await (await client.PostAsJsonAsync(Url, new PayUnitCategoryCreateDto { Name = "puc-bonus", Description = "extra pay", DisplayOrder = 1 })).Content.ReadFromJsonAsync<PayUnitCategoryDto>();
        await client.PostAsJsonAsync(Url, new PayUnitCategoryCreateDto { Name = "puc-base", Description = "monthly", DisplayOrder = 2 });

        // filterText reaches the description "extra pay", so only the bonus category matches.
        Assert.Equal("puc-bonus", Assert.Single((await client.GetFromJsonAsync<PagedResultDto<PayUnitCategoryDto>>($"{Url}?filterText=extra")).Items).Name);
        Assert.Equal(2, (await client.GetFromJsonAsync<PagedResultDto<PayUnitCategoryDto>>($"{Url}?name=puc-&displayOrderMin=1&displayOrderMax=2")).TotalCount);
        // A create with no Name must be rejected with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync(Url, new PayUnitCategoryCreateDto { Description = "no name" })).StatusCode);

        // DisplayName is set only by this update; the GET after it shows that the value was kept.
        await client.PutAsJsonAsync($"{Url}/{bonus.Id}", new PayUnitCategoryUpdateDto { Name = "puc-bonus", DisplayName = "Bonus", DisplayOrder = 1 });
        Assert.Equal("Bonus", (await client.GetFromJsonAsync<PayUnitCategoryDto>($"{Url}/{bonus.Id}")).DisplayName);
        await client.DeleteAsync($"{Url}/{bonus.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Url}/{bonus.Id}")).StatusCode);
    }
}
