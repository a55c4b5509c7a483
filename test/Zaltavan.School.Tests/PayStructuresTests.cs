/*
 * Exercises the pay-unit, pay-structure and structure-line HTTP endpoints end to end through a
 * client from the injected factory. Each test creates its own rows and reads them back through
 * list filters, navigation-property reads and lookups. It then updates and deletes them and
 * expects 404 on a later GET. Names carry a per-test prefix so filtered counts and single-item
 * assertions see only that test's rows. The two static helpers post JSON and read the reply;
 * LineAsync adds one line to a structure with every flag off unless one is named.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zaltavan.School.Salaries;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class PayStructuresTests(SchoolApiFactory factory)
{
    /// <summary>
    /// Sends the body as JSON and deserializes the reply as T without looking at the status code,
    /// so a rejected request shows up only as an unexpected value in a later assertion.
    /// </summary>
    internal static async Task<T> PostAsync<T>(HttpClient client, string url, object body) =>
        await (await client.PostAsJsonAsync(url, body)).Content.ReadFromJsonAsync<T>();

    /// <summary>
    /// Links a pay unit to a structure with a base amount, factor and display order. The four
    /// optional flags default to false, so callers name only the one a line needs.
    /// </summary>
    internal static Task<PayStructurePayUnitDto> LineAsync(HttpClient client, Guid structureId, Guid unitId, decimal amount, decimal factor, int order,
        bool auto = false, bool deduction = false, bool keepDue = false, bool notInTotal = false) =>
        PostAsync<PayStructurePayUnitDto>(client, "api/app/pay-structure-pay-units", new PayStructurePayUnitCreateDto
        {
            PayStructureId = structureId, PayUnitId = unitId, BaseAmount = amount, Factor = factor, DisplayOrder = order,
            IsAutomaticallyCalculateEnabled = auto, IsDeduction = deduction, KeepDueSameAsActual = keepDue, NotIncludedInTotal = notInTotal
        });

    [Fact]
    public async Task Pay_units_are_created_listed_with_filters_and_category_updated_and_deleted()
    {
        var client = factory.Client();
        // The category is created first so its Id can be given to the meal unit; the attendance
        // unit gets no category.
        var category = await PostAsync<PayUnitCategoryDto>(client, "api/app/pay-unit-categories", new PayUnitCategoryCreateDto { Name = "pun-allowances" });
        var meal = await PostAsync<PayUnitDto>(client, "api/app/pay-units", new PayUnitCreateDto { Name = "pun-meal", Alias = "food", PayUnitCategoryId = category.Id });
        await PostAsync<PayUnitDto>(client, "api/app/pay-units", new PayUnitCreateDto { Name = "pun-days", PayUnitType = PayUnitType.Attendance });

        // filterText matches the alias "food" as well as names, so only the meal unit comes back,
        // with its category attached as a navigation property.
        var found = Assert.Single((await client.GetFromJsonAsync<PagedResultDto<PayUnitWithNavigationPropertiesDto>>($"api/app/pay-units?filterText=food")).Items);
        Assert.Equal(("pun-meal", "pun-allowances"), (found.PayUnit.Name, found.PayUnitCategory.Name));
        Assert.Equal("pun-days", Assert.Single((await client.GetFromJsonAsync<PagedResultDto<PayUnitWithNavigationPropertiesDto>>($"api/app/pay-units?name=pun-&payUnitType=Attendance")).Items).PayUnit.Name);
        // The category lookup matches on a name prefix and returns nullable Guid ids.
        Assert.Equal(category.Id, Assert.Single((await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid?>>>("api/app/pay-units/pay-unit-category-lookup?filter=pun-allow")).Items).Id);

        // The update DTO carries no category id, so the unit ends up with no category, which the
        // null navigation property below confirms.
        await client.PutAsJsonAsync($"api/app/pay-units/{meal.Id}", new PayUnitUpdateDto { Name = "pun-meals" });
        var nav = await client.GetFromJsonAsync<PayUnitWithNavigationPropertiesDto>($"api/app/pay-units/with-navigation-properties/{meal.Id}");
        Assert.Equal(("pun-meals", null), (nav.PayUnit.Name, nav.PayUnitCategory));
        await client.DeleteAsync($"api/app/pay-units/{meal.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"api/app/pay-units/{meal.Id}")).StatusCode);
    }

    [Fact]
    public async Task Pay_structures_are_listed_with_their_total_copied_with_their_lines_updated_and_deleted()
    {
        var client = factory.Client();
        var unit = await PostAsync<PayUnitDto>(client, "api/app/pay-units", new PayUnitCreateDto { Name = "pst-base" });
        var teacher = await PostAsync<PayStructureDto>(client, "api/app/pay-structures", new PayStructureCreateDto { Name = "pst-teacher", Alias = "T", DisplayOrder = 1 });
        await PostAsync<PayStructureDto>(client, "api/app/pay-structures", new PayStructureCreateDto { Name = "pst-cook", Description = "kitchen", DisplayOrder = 5 });
        await LineAsync(client, teacher.Id, unit.Id, 3000, 1, 1);
        await LineAsync(client, teacher.Id, unit.Id, 1000, 0.5m, 2);
        await LineAsync(client, teacher.Id, unit.Id, 200, 1, 3, deduction: true);
        await LineAsync(client, teacher.Id, unit.Id, 999, 1, 4, notInTotal: true);

        // displayOrderMax=2 keeps teacher (order 1) and drops cook (order 5), so one row remains.
        var list = await client.GetFromJsonAsync<PagedResultDto<PayStructureDto>>("api/app/pay-structures?filterText=pst-&displayOrderMax=2");
        Assert.Equal(("pst-teacher", 3500m), (Assert.Single(list.Items).Name, list.Items[0].TotalPayAmount));
        Assert.Equal(1, (await client.GetFromJsonAsync<PagedResultDto<PayStructureDto>>("api/app/pay-structures?description=kitchen")).TotalCount);

        // Copying takes no body. The copy gets " (copy)" appended to its name and alias, display
        // order 2 after the source's 1, the same 3500 total and all four lines.
        Assert.True((await client.PostAsync($"api/app/pay-structures/copy/{teacher.Id}", null)).IsSuccessStatusCode);
        var copy = Assert.Single((await client.GetFromJsonAsync<PagedResultDto<PayStructureDto>>("api/app/pay-structures?name=pst-teacher (copy)")).Items);
        Assert.Equal(("T (copy)", 2, 3500m), (copy.Alias, copy.DisplayOrder, copy.TotalPayAmount));
        Assert.Equal(4, (await client.GetFromJsonAsync<PagedResultDto<PayStructurePayUnitWithNavigationPropertiesDto>>($"api/app/pay-structure-pay-units?payStructureId={copy.Id}")).TotalCount);

        await client.PutAsJsonAsync($"api/app/pay-structures/{teacher.Id}", new PayStructureUpdateDto { Name = "pst-teachers", DisplayOrder = 1 });
        Assert.Equal("pst-teachers", (await client.GetFromJsonAsync<PayStructureDto>($"api/app/pay-structures/{teacher.Id}")).Name);
        await client.DeleteAsync($"api/app/pay-structures/{teacher.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"api/app/pay-structures/{teacher.Id}")).StatusCode);
    }

    [Fact]
    public async Task Structure_lines_go_through_crud_with_their_unit_and_structure_and_lookups()
    {
        var client = factory.Client();
        // Both lookups at the end of this test are sub-paths of this route.
        const string url = "api/app/pay-structure-pay-units";
        var unit = await PostAsync<PayUnitDto>(client, "api/app/pay-units", new PayUnitCreateDto { Name = "psl-housing" });
        var other = await PostAsync<PayUnitDto>(client, "api/app/pay-units", new PayUnitCreateDto { Name = "psl-transport" });
        var structure = await PostAsync<PayStructureDto>(client, "api/app/pay-structures", new PayStructureCreateDto { Name = "psl-driver" });
        var line = await LineAsync(client, structure.Id, unit.Id, 800, 1, 1);
        // The second line is the only deduction, so the isDeduction filter below returns just it.
        await LineAsync(client, structure.Id, other.Id, 300, 1, 2, deduction: true);

        var deductions = await client.GetFromJsonAsync<PagedResultDto<PayStructurePayUnitWithNavigationPropertiesDto>>($"{url}?payStructureId={structure.Id}&isDeduction=true");
        Assert.Equal(("psl-transport", "psl-driver"), (Assert.Single(deductions.Items).PayUnit.Name, deductions.Items[0].PayStructure.Name));
        // filterText reaches the linked unit's name "psl-housing", and its 800 base amount meets
        // baseAmountMin=500.
        Assert.Equal(1, (await client.GetFromJsonAsync<PagedResultDto<PayStructurePayUnitWithNavigationPropertiesDto>>($"{url}?filterText=psl-hous&baseAmountMin=500")).TotalCount);

        // The update moves the line to the transport unit and raises the amount to 900; the
        // navigation read confirms both changes.
        await client.PutAsJsonAsync($"{url}/{line.Id}", new PayStructurePayUnitUpdateDto { PayStructureId = structure.Id, PayUnitId = other.Id, BaseAmount = 900, Factor = 1 });
        var nav = await client.GetFromJsonAsync<PayStructurePayUnitWithNavigationPropertiesDto>($"{url}/with-navigation-properties/{line.Id}");
        Assert.Equal((900m, "psl-transport"), (nav.PayStructurePayUnit.BaseAmount, nav.PayUnit.Name));

        // The unit lookup still finds the housing unit although no line points at it any more, so
        // it lists units whether or not a line uses them.
        Assert.Equal(unit.Id, Assert.Single((await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{url}/pay-unit-lookup?filter=psl-hous")).Items).Id);
        Assert.Equal("psl-driver", Assert.Single((await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{url}/pay-structure-lookup?filter=psl-")).Items).DisplayName);
        await client.DeleteAsync($"{url}/{line.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{url}/{line.Id}")).StatusCode);
    }
}
