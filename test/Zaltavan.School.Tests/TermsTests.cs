/*
 * Drives term measure units and terms through create, filtered list, lookup, update and delete
 * over HTTP with one client. Units are created first because terms point at them. The test then
 * checks that term lists join each term with its unit, and that a term without a unit comes back
 * with none. Deleted ids should answer 404, and an empty create should be refused.
 */
using System;
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zaltavan.School.Shared;
using Zaltavan.School.Terms;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class TermsTests(SchoolApiFactory factory)
{
    private const string UnitUrl = "api/app/term-measure-units";
    private const string Url = "api/app/terms";

    [Fact]
    public async Task Measure_units_and_terms_go_through_crud_and_terms_are_listed_with_their_unit()
    {
        var client = factory.Client();
        // Local helper: posts a create DTO and reads the created unit back from the response body,
        // giving the id that later calls use.
        async Task<TermMeasureUnitDto> Unit(string name, int order) => await (await client.PostAsJsonAsync(UnitUrl,
            new TermMeasureUnitCreateDto { Name = name, DisplayName = name, DisplayOrder = order })).Content.ReadFromJsonAsync<TermMeasureUnitDto>();
        var month = await Unit("unit-month", 1);
        var week = await Unit("unit-week", 2);
        // Both units match the name filter, but only week has a display order of at least 2 (month
        // is 1), so exactly one item is expected.
        Assert.Equal(week.Id, Assert.Single((await client.GetFromJsonAsync<PagedResultDto<TermMeasureUnitDto>>($"{UnitUrl}?filterText=unit-&displayOrderMin=2")).Items).Id);
        var renamed = await client.PutAsJsonAsync($"{UnitUrl}/{week.Id}", new TermMeasureUnitUpdateDto { Name = "unit-weeks", DisplayName = "Weeks", DisplayOrder = 2 });
        Assert.Equal("unit-weeks", (await renamed.Content.ReadFromJsonAsync<TermMeasureUnitDto>()).Name);

        // The filter unit-week still finds the renamed unit because unit-weeks contains it, and it
        // leaves out unit-month.
        var lookup = await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid?>>>($"{Url}/term-measure-unit-lookup?filter=unit-week");
        Assert.Equal("unit-weeks", Assert.Single(lookup.Items).DisplayName);
        Assert.Equal(week.Id, lookup.Items[0].Id);

        async Task<TermDto> Term(string name, int period, Guid? unitId) => await (await client.PostAsJsonAsync(Url,
            new TermCreateDto { Name = name, DisplayName = name, Code = name.ToUpper(), Period = period, TermType = "Regular", TermMeasureUnitId = unitId })).Content.ReadFromJsonAsync<TermDto>();
        var spring = await Term("term-spring", 5, month.Id);
        await Term("term-summer", 2, month.Id);
        var loose = await Term("term-loose", 8, null);

        // Only spring and summer use month, and summer's period 2 is below periodMin 3, which
        // leaves spring with period 5.
        var byUnit = await client.GetFromJsonAsync<PagedResultDto<TermWithNavigationPropertiesDto>>($"{Url}?termMeasureUnitId={month.Id}&periodMin=3");
        var item = Assert.Single(byUnit.Items);
        Assert.Equal("term-spring", item.Term.Name);
        Assert.Equal("unit-month", item.TermMeasureUnit.Name);
        // All three terms contain term-, so the total is 3 whatever the sort on Term.Period.
        Assert.Equal(3, (await client.GetFromJsonAsync<PagedResultDto<TermWithNavigationPropertiesDto>>($"{Url}?filterText=term-&sorting=Term.Period")).TotalCount);
        Assert.Null((await client.GetFromJsonAsync<TermWithNavigationPropertiesDto>($"{Url}/with-navigation-properties/{loose.Id}")).TermMeasureUnit);

        // Spring moves to week and its period changes in the same call, so the update covers both
        // a plain field and the unit link.
        var moved = await client.PutAsJsonAsync($"{Url}/{spring.Id}", new TermUpdateDto { Name = "term-spring", Period = 6, TermMeasureUnitId = week.Id });
        Assert.Equal(6, (await moved.Content.ReadFromJsonAsync<TermDto>()).Period);
        Assert.Equal("unit-weeks", (await client.GetFromJsonAsync<TermWithNavigationPropertiesDto>($"{Url}/with-navigation-properties/{spring.Id}")).TermMeasureUnit.Name);

        // Spring is deleted before month. Summer still points at month when month goes.
        await client.DeleteAsync($"{Url}/{spring.Id}");
        await client.DeleteAsync($"{UnitUrl}/{month.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Url}/{spring.Id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{UnitUrl}/{month.Id}")).StatusCode);
        // A create DTO with no fields set is rejected with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync(Url, new TermCreateDto())).StatusCode);
    }
}
