/*
 * Covers staff pay plan entries and staff annual costs through the API. Plan entries take their
 * costs from a pay structure and are linked to salaries of the same month. The annual-pay-plan
 * routes build twelve monthly entries for a fiscal year and spread the rest of the annual budget
 * over the entries that are not locked. sync-cost copies the totals of the entries onto the annual
 * cost. Fiscal years are inserted straight through the repository, while helpers from
 * SalariesTests and PayStructuresTests supply staff and the four-line structure.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Xunit;
using Zaltavan.FM.FiscalYears;
using Zaltavan.School.Salaries;
using Zaltavan.School.Shared;
using Zaltavan.School.Staffs;
using static Zaltavan.School.Tests.PayStructuresTests;
using static Zaltavan.School.Tests.SalariesTests;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class StaffPayTests(SchoolApiFactory factory)
{
    private const string Plans = "api/app/staff-pay-structures";
    private const string Costs = "api/app/staff-annual-costs";

    private async Task<FiscalYear> FiscalYearAsync(string name, int year)
    {
        // The code is the upper-cased name, which the annual cost test expects back.
        var fiscalYear = new FiscalYear { Name = name, Code = name.ToUpper(), StartDate = new DateTime(year, 1, 1), EndDate = new DateTime(year, 12, 31) };
        await factory.InScopeAsync(sp => sp.GetRequiredService<IRepository<FiscalYear, Guid>>().InsertAsync(fiscalYear));
        return fiscalYear;
    }

    /// <summary>
    /// maxResultCount=20 lets all twelve monthly entries come back in a single page.
    /// </summary>
    private static async Task<StaffPayStructureDto[]> EntriesAsync(HttpClient client, Guid staffId) =>
        (await client.GetFromJsonAsync<PagedResultDto<StaffPayStructureWithNavigationPropertiesDto>>($"{Plans}?staffId={staffId}&maxResultCount=20")).Items.Select(x => x.StaffPayStructure).ToArray();

    [Fact]
    public async Task Pay_plan_entries_cost_their_structure_show_the_salaries_once_paid_sum_up_and_look_up()
    {
        var client = factory.Client();
        var staff = await StaffAsync(client, "spp-Chen");
        // This staff member has a past departure date, which the staff lookup has to leave out.
        await PostAsync<StaffDto>(client, "api/app/staffs", new StaffCreateDto { FullName = "spp-Left", DepartureDate = new DateTime(2024, 1, 1) });
        var structure = await StructureAsync(client, "spp-nurse");
        var entry = await PostAsync<StaffPayStructureDto>(client, Plans, new StaffPayStructureCreateDto
            { StaffId = staff.Id, PayStructureId = structure.Id, BeginDate = new DateTime(2026, 1, 1), EndDate = new DateTime(2026, 1, 31), SalaryDate = new DateTime(2026, 1, 31), CurrentCost = 1 });
        // The CurrentCost of 1 that was sent is replaced: both costs come from the structure
        // total, 3000 + 1000 + 600 = 4600.
        Assert.Equal((4600m, 4600m), (entry.EstimatedCost, entry.CurrentCost));
        var salary = await PostAsync<SalaryDto>(client, "api/app/salaries", new SalaryCreateDto { StaffId = staff.Id, PayStructureId = structure.Id, SalaryDate = new DateTime(2026, 1, 31) });
        // The salary for the same staff, structure and date takes the entry's 4600 as its planned
        // cost.
        Assert.Equal(4600m, salary.PlannedCost);

        (entry.IsPaid, entry.ActualCost, entry.CurrentCost, entry.EstimatedCost) = (true, 4300, 4500, 0);
        // On update, the EstimatedCost of 0 that was sent is recomputed to 4600, while the entered
        // CurrentCost of 4500 is kept.
        var paid = await (await client.PutAsJsonAsync($"{Plans}/{entry.Id}", entry)).Content.ReadFromJsonAsync<StaffPayStructureDto>();
        Assert.Equal((4600m, 4500m), (paid.EstimatedCost, paid.CurrentCost));
        var row = Assert.Single((await client.GetFromJsonAsync<PagedResultDto<StaffPayStructureWithNavigationPropertiesDto>>($"{Plans}?staffId={staff.Id}&isPaid=true")).Items);
        // The paid entry lists the salary made for its month.
        Assert.Equal((salary.Id, "spp-nurse"), (Assert.Single(row.Salaries).Id, row.PayStructure.Name));
        await client.PostAsJsonAsync(Plans, new StaffPayStructureCreateDto { StaffId = staff.Id, PayStructureId = structure.Id, BeginDate = new DateTime(2026, 2, 1), EndDate = new DateTime(2026, 2, 28) });
        var summary = await client.GetFromJsonAsync<StaffPayStructureSummaryDto>($"{Plans}/summary?staffId={staff.Id}&skipCount=1");
        // The skipCount does not narrow the sums. Estimated is 4600 × 2 = 9200, current is 4500 +
        // 4600 = 9100, and only the paid entry's 4300 counts as actual.
        Assert.Equal((9200m, 9100m, 4300m), (summary.EstimatedCostSubTotal, summary.CurrentCostSubTotal, summary.ActualCostSubTotal));

        Assert.Equal("spp-Chen", Assert.Single((await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{Plans}/staff-lookup?filter=spp-")).Items).DisplayName);
        Assert.Equal(structure.Id, Assert.Single((await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{Plans}/pay-structure-lookup?filter=spp-")).Items).Id);
        // An entry created without a staff member is refused with 403.
        Assert.Equal(HttpStatusCode.Forbidden, (await client.PostAsJsonAsync(Plans, new StaffPayStructureCreateDto { PayStructureId = structure.Id })).StatusCode);
        await client.DeleteAsync($"{Plans}/{entry.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Plans}/with-navigation-properties/{entry.Id}")).StatusCode);
    }

    [Fact]
    public async Task The_annual_plan_has_an_entry_a_month_spreads_the_rest_of_the_budget_and_syncs_the_annual_cost()
    {
        var client = factory.Client();
        var staff = await StaffAsync(client, "apl-Guo");
        var structure = await StructureAsync(client, "apl-clerk");
        var fiscalYear = await FiscalYearAsync("apl-2027", 2027);
        var plan = new StaffAnnualPayPlanCreateDto { StaffId = staff.Id, FiscalYearId = fiscalYear.Id, PayStructureId = structure.Id };
        // The estimate for the year is the structure total over twelve months: 4600 × 12 = 55200.
        Assert.Equal(55200m, await client.GetFromJsonAsync<decimal>($"{Plans}/estimated-annual-pay-amount?staffId={staff.Id}&fiscalYearId={fiscalYear.Id}&payStructureId={structure.Id}"));
        var cost = await PostAsync<StaffAnnualCostDto>(client, Costs, new StaffAnnualCostCreateDto { StaffId = staff.Id, FiscalYearId = fiscalYear.Id, EstimatedCost = 60000 });

        Assert.StartsWith("Created the pay plan of 12 months", await (await client.PostAsJsonAsync($"{Plans}/annual-pay-plan", plan)).Content.ReadAsStringAsync());
        var entries = await EntriesAsync(client, staff.Id);
        Assert.Equal(12, entries.Length);
        // Each monthly entry is locked at 4600, ends on the last day of the month it starts in,
        // and has its salary date on that end date.
        Assert.All(entries, e => Assert.Equal((4600m, true, e.EndDate, e.BeginDate.AddMonths(1).AddDays(-1)), (e.CurrentCost, e.LockCurrentCost, e.SalaryDate.Value, e.EndDate)));
        Assert.Equal((new DateTime(2027, 12, 1), new DateTime(2027, 12, 31)), (entries[11].BeginDate, entries[11].EndDate));

        // Unlocking the last two entries, November and December, leaves them open to the spread.
        foreach (var open in entries.Skip(10))
        {
            open.LockCurrentCost = false;
            await client.PutAsJsonAsync($"{Plans}/{open.Id}", open);
        }
        var spread = new StaffAnnualPayPlanUpdateDto { StaffId = staff.Id, FiscalYearId = fiscalYear.Id };
        // The budget left is 60000 − 10 × 4600 = 14000, shared by the two unlocked months at 7000
        // each; October stays locked at 4600.
        Assert.StartsWith("Spread 14000", await (await client.PutAsJsonAsync($"{Plans}/annual-pay-plan", spread)).Content.ReadAsStringAsync());
        Assert.Equal([4600m, 7000m, 7000m], (await EntriesAsync(client, staff.Id)).Skip(9).Select(x => x.CurrentCost));

        var synced = await (await client.PostAsync($"{Costs}/sync-cost/{cost.Id}", null)).Content.ReadFromJsonAsync<SyncCostResultDto>();
        // The sync sums the entries into the annual cost: 10 × 4600 + 2 × 7000 = 60000. Nothing is
        // paid, so the actual cost is 0.
        Assert.Equal((60000m, 0m), (synced.CurrentCost, synced.ActualCost));
        var summary = await client.GetFromJsonAsync<StaffAnnualCostSummaryDto>($"{Costs}/summary?staffId={staff.Id}&skipCount=1");
        // The skipCount again does not narrow the summary totals.
        Assert.Equal((60000m, 60000m), (summary.EstimatedCostSubTotal, summary.CurrentCostSubTotal));
    }

    [Fact]
    public async Task Annual_costs_copy_their_fiscal_year_go_through_crud_and_look_up_staff_and_fiscal_years()
    {
        var client = factory.Client();
        var staff = await StaffAsync(client, "acs-Xu");
        var first = await FiscalYearAsync("acs-2030", 2030);
        var second = await FiscalYearAsync("acs-2031", 2031);
        var cost = await PostAsync<StaffAnnualCostDto>(client, Costs, new StaffAnnualCostCreateDto { StaffId = staff.Id, FiscalYearId = first.Id, EstimatedCost = 50000 });
        // When created, the annual cost copies its fiscal year's name, code and end date.
        Assert.Equal(("acs-2030", "ACS-2030", new DateTime(2030, 12, 31)), (cost.FiscalYearName, cost.FiscalYearCode, cost.EndDate));
        // An annual cost created without a staff member is refused with 403.
        Assert.Equal(HttpStatusCode.Forbidden, (await client.PostAsJsonAsync(Costs, new StaffAnnualCostCreateDto { FiscalYearId = first.Id })).StatusCode);

        cost.FiscalYearId = second.Id;
        // Pointing the cost at the second fiscal year refreshes the copied name and start date.
        await client.PutAsJsonAsync($"{Costs}/{cost.Id}", cost);
        var row = Assert.Single((await client.GetFromJsonAsync<PagedResultDto<StaffAnnualCostWithNavigationPropertiesDto>>($"{Costs}?filterText=acs-&estimatedCostMin=40000")).Items);
        Assert.Equal(("acs-2031", new DateTime(2031, 1, 1), "acs-Xu"), (row.StaffAnnualCost.FiscalYearName, row.StaffAnnualCost.StartDate, row.Staff.FullName));

        Assert.Equal(staff.Id, Assert.Single((await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{Costs}/staff-lookup?filter=acs-")).Items).Id);
        var years = await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{Costs}/fiscal-year-lookup?filter=acs-&skipCount=1&maxResultCount=1");
        // Two years match; skipping one returns acs-2030, so the lookup lists acs-2031 first.
        Assert.Equal((2, "acs-2030"), (years.TotalCount, Assert.Single(years.Items).DisplayName));
        await client.DeleteAsync($"{Costs}/{cost.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Costs}/with-navigation-properties/{cost.Id}")).StatusCode);
    }
}
