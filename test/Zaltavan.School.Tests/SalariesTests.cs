/*
 * Drives the salary and pay item endpoints over HTTP and checks the amounts the server derives.
 * StaffAsync, UnitAsync and StructureAsync are shared helpers, also imported by other test
 * classes, that post a staff member, a pay unit and a four-line pay structure. The tests create
 * salaries against these and read the generated pay items back through ItemsAsync. The planned
 * cost drives the figures: structure lines are scaled by attendance factors, and any gap to the
 * planned cost becomes a difference item. Every name carries a per-test prefix so filters and
 * lookups stay clear of other tests sharing the database.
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
using Zaltavan.FM.Charges;
using Zaltavan.FM.Payments;
using Zaltavan.School.Salaries;
using Zaltavan.School.Shared;
using Zaltavan.School.Staffs;
using static Zaltavan.School.Tests.PayStructuresTests;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class SalariesTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/salaries";

    /// <summary>
    /// quit sets IsQuit, which lets a test make a staff member that the staff lookup has to leave
    /// out.
    /// </summary>
    internal static Task<StaffDto> StaffAsync(HttpClient client, string name, bool quit = false) =>
        PostAsync<StaffDto>(client, "api/app/staffs", new StaffCreateDto { FullName = name, IsQuit = quit });

    internal static Task<PayUnitDto> UnitAsync(HttpClient client, string name, PayUnitType type = PayUnitType.Normal) =>
        PostAsync<PayUnitDto>(client, "api/app/pay-units", new PayUnitCreateDto { Name = name, PayUnitType = type });

    // 3000 base, 1000 attendance bonus (due follows the factor), 600 position allowance, 300 insurance deducted: total 4600.
    internal static async Task<PayStructureDto> StructureAsync(HttpClient client, string name)
    {
        var structure = await PostAsync<PayStructureDto>(client, "api/app/pay-structures", new PayStructureCreateDto { Name = name });
        await LineAsync(client, structure.Id, (await UnitAsync(client, name + "-base")).Id, 3000, 1, 1);
        // On this auto line with keepDue, the due is scaled along with the paid amount; in the
        // first test that is 1000 × 0.75 = 750 for both.
        await LineAsync(client, structure.Id, (await UnitAsync(client, name + "-days", PayUnitType.Attendance)).Id, 1000, 1, 2, auto: true, keepDue: true);
        // Without keepDue, the due of this auto line stays 600 and only the paid amount is scaled:
        // 600 × 0.5 = 300 in the first test.
        await LineAsync(client, structure.Id, (await UnitAsync(client, name + "-post", PayUnitType.PositionAttendance)).Id, 600, 1, 3, auto: true);
        // deduction: true makes this line negative on a salary, so it takes 300 off the actual pay
        // but not off the pay before tax.
        await LineAsync(client, structure.Id, (await UnitAsync(client, name + "-insurance")).Id, 300, 1, 4, deduction: true);
        return structure;
    }

    /// <summary>
    /// Reads the items of one salary from the pay-items list filtered by salaryId; once the salary
    /// is deleted, this returns an empty array.
    /// </summary>
    private async Task<PayItemDto[]> ItemsAsync(HttpClient client, Guid salaryId) =>
        (await client.GetFromJsonAsync<PagedResultDto<PayItemWithNavigationPropertiesDto>>($"api/app/pay-items?salaryId={salaryId}")).Items.Select(x => x.PayItem).ToArray();

    [Fact]
    public async Task A_salary_is_created_from_a_structure_recomputed_on_update_and_deleted_with_its_items()
    {
        var client = factory.Client();
        var staff = await StaffAsync(client, "sal-Li");
        var structure = await StructureAsync(client, "sal-teacher");
        // The Difference-type unit gives the server a unit to attach the planned-cost gap to; the
        // test checks that the gap item points at it.
        var difference = await UnitAsync(client, "sal-difference", PayUnitType.Difference);

        var salary = await PostAsync<SalaryDto>(client, Url, new SalaryCreateDto
        {
            Name = "sal-Li 2025-01", StaffId = staff.Id, PayStructureId = structure.Id, SalaryDate = new DateTime(2025, 1, 31), PlannedCost = 5000,
            AttendanceDays = 15, AttendanceDueDays = 20, PositionAttendanceDays = 10, PositionAttendanceDueDays = 20
        });
        // The serial number starts with "SA" and the current date as yyyyMMdd, not SalaryDate.
        Assert.StartsWith("SA" + DateTime.Now.ToString("yyyyMMdd"), salary.SerialNumber);
        // Worked example: the factors are 15/20 = 0.75 and 10/20 = 0.5, and the gap is 5000 − 4600
        // = 400. Pay before tax is 3000 + 750 + 300 + 400 = 4450, and after the 300 deduction it
        // is 4150.
        Assert.Equal((4450m, 4150m), (salary.SalaryBeforeTax, salary.ActualPaid));
        var items = await ItemsAsync(client, salary.Id);
        Assert.Equal(["sal-teacher-base", "sal-teacher-days", "sal-teacher-post", "sal-teacher-insurance", "Difference from the planned cost"], items.Select(x => x.Name));
        Assert.Equal([(1m, 3000m, 3000m), (0.75m, 750m, 750m), (0.5m, 600m, 300m), (1m, -300m, -300m), (1m, 400m, 400m)], items.Select(x => (x.Factor, x.Due, x.ActualPaid)));
        Assert.Equal(difference.Id, items[4].PayUnitId);

        // PaymentMethodId is sent as Guid.Empty so the test can check that it comes back as null.
        var update = new SalaryUpdateDto { Name = "sal-Li 2025-01", StaffId = staff.Id, PayStructureId = structure.Id, SalaryDate = new DateTime(2025, 1, 31), PlannedCost = 5000,
            AttendanceDays = 20, AttendanceDueDays = 20, PositionAttendanceDays = 10, PositionAttendanceDueDays = 20, PaymentMethodId = Guid.Empty };
        var updated = await (await client.PutAsJsonAsync($"{Url}/{salary.Id}", update)).Content.ReadFromJsonAsync<SalaryDto>();
        // With 20/20 days the attendance line pays the full 1000, giving 3000 + 1000 + 300 + 400 =
        // 4700 before tax and 4400 after; the serial number stays the same.
        Assert.Equal((4700m, 4400m, salary.SerialNumber, (Guid?)null), (updated.SalaryBeforeTax, updated.ActualPaid, updated.SerialNumber, updated.PaymentMethodId));
        Assert.Equal([3000m, 1000m, 300m, -300m, 400m], (await ItemsAsync(client, salary.Id)).Select(x => x.ActualPaid));

        await client.DeleteAsync($"{Url}/{salary.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Url}/{salary.Id}")).StatusCode);
        // Deleting the salary also removes its pay items.
        Assert.Empty(await ItemsAsync(client, salary.Id));
    }

    [Fact]
    public async Task The_plan_of_the_month_sets_the_planned_cost_and_a_paid_plan_pays_only_the_rest()
    {
        var client = factory.Client();
        var staff = await StaffAsync(client, "plan-Zhou");
        var structure = await StructureAsync(client, "plan-cook");
        // Inserts a plan row for the month straight into the repository. date.AddDays(1 −
        // date.Day) gives the first of that month, so 2025-02-28 becomes 2025-02-01.
        async Task PlanAsync(DateTime date, decimal cost, bool paid, decimal actual) => await factory.InScopeAsync(sp => sp.GetRequiredService<IRepository<StaffPayStructure, Guid>>()
            .InsertAsync(new StaffPayStructure(Guid.NewGuid(), staff.Id, structure.Id, date.AddDays(1 - date.Day), date, cost, paid, actual, cost, false, null, date)));
        // Only staff, structure and date are given, so the planned cost has to come from that
        // month's plan row.
        Task<SalaryDto> SalaryAsync(DateTime date) => PostAsync<SalaryDto>(client, Url, new SalaryCreateDto { StaffId = staff.Id, PayStructureId = structure.Id, SalaryDate = date });
        await PlanAsync(new DateTime(2025, 2, 28), 4800, false, 0);
        await PlanAsync(new DateTime(2025, 3, 31), 5000, true, 3000);

        var february = await SalaryAsync(new DateTime(2025, 2, 28));
        // February's plan of 4800 becomes the planned cost. The gap 4800 − 4600 = 200 is the last
        // item, and 4800 − 300 = 4500 is paid.
        Assert.Equal((4800m, 4800m, 4500m), (february.PlannedCost, february.SalaryBeforeTax, february.ActualPaid));
        Assert.Equal(200m, (await ItemsAsync(client, february.Id)).Last().ActualPaid);

        var again = await SalaryAsync(new DateTime(2025, 3, 31));
        // March's plan is already paid with 3000 of its 5000, so the salary carries only the rest,
        // 2000, as one single item without the structure lines.
        Assert.Equal((2000m, 2000m, 2000m), (again.PlannedCost, again.SalaryBeforeTax, again.ActualPaid));
        Assert.Equal(2000m, Assert.Single(await ItemsAsync(client, again.Id)).Due);

        var unplanned = await SalaryAsync(new DateTime(2025, 4, 30));
        // With no plan for April the planned cost stays 0 and the structure total stands: 4600
        // before tax and 4300 after the deduction.
        Assert.Equal((0m, 4600m, 4300m), (unplanned.PlannedCost, unplanned.SalaryBeforeTax, unplanned.ActualPaid));
        // Without a structure, the whole planned cost becomes one item.
        var bare = await PostAsync<SalaryDto>(client, Url, new SalaryCreateDto { StaffId = staff.Id, PlannedCost = 900 });
        Assert.Equal((900m, 900m), (bare.SalaryBeforeTax, Assert.Single(await ItemsAsync(client, bare.Id)).ActualPaid));
    }

    [Fact]
    public async Task Salaries_are_listed_with_payment_method_and_ledger_check_summed_and_looked_up()
    {
        var client = factory.Client();
        var bank = new PaymentMethod { Name = "sls-bank", DisplayOrder = 1 };
        var cash = new PaymentMethod { Name = "sls-cash", DisplayOrder = 2 };
        await factory.InScopeAsync(sp => sp.GetRequiredService<IRepository<PaymentMethod, Guid>>().InsertManyAsync([bank, cash]));
        var staff = await StaffAsync(client, "sls-Wu");
        await StaffAsync(client, "sls-Gone", quit: true);
        Task<SalaryDto> SalaryAsync(string name, decimal cost, Guid method) => PostAsync<SalaryDto>(client, Url, new SalaryCreateDto { Name = name, StaffId = staff.Id, PlannedCost = cost, PaymentMethodId = method });
        var may = await SalaryAsync("sls-May", 1000, bank.Id);
        await SalaryAsync("sls-June", 1200, bank.Id);
        await SalaryAsync("sls-July", 800, cash.Id);
        // A charge item whose TransactionNumber equals May's serial number is what marks that
        // salary as checked against the ledger.
        await factory.InScopeAsync(sp => sp.GetRequiredService<IRepository<ChargeItem, Guid>>()
            .InsertAsync(new ChargeItem { TransactionNumber = may.SerialNumber, SerialNumber = "CI-sls-1", Description = "May pay" }));

        // Sorting by planned cost gives 800, 1000 and 1200, which is July, May, June.
        var list = await client.GetFromJsonAsync<PagedResultDto<SalaryWithNavigationPropertiesDto>>($"{Url}?name=sls-&sorting=Salary.PlannedCost");
        Assert.Equal(["sls-July", "sls-May", "sls-June"], list.Items.Select(x => x.Salary.Name));
        Assert.Equal([false, true, false], list.Items.Select(x => x.IsAccountChecked));
        Assert.Equal(("sls-bank", "CI-sls-1", "sls-Wu"), (list.Items[1].PaymentMethodName, list.Items[1].ChargeItemNumber, list.Items[1].Staff.FullName));

        // skipCount=1 is passed, but the totals cover all three salaries: 1000 + 1200 + 800 =
        // 3000. With no structure there is no deduction, so both totals match.
        var summary = await client.GetFromJsonAsync<SalarySummaryDto>($"{Url}/summary?name=sls-&skipCount=1");
        Assert.Equal((3000m, 3000m), (summary.BeforeTaxSubTotal, summary.ActualSubTotal));
        // Two salaries use the bank method and one uses cash, and the counts come back in that
        // order.
        Assert.Equal([("sls-bank", 2), ("sls-cash", 1)], summary.PaymentMethodCounts.Select(x => (x.PaymentMethod.Name, x.Count)));
        Assert.Equal("sls-cash", (await client.GetFromJsonAsync<SalaryWithNavigationPropertiesDto>($"{Url}/with-navigation-properties/{list.Items[0].Salary.Id}")).PaymentMethodName);

        // The quit staff member also matches "sls-" but is left out of the staff lookup.
        Assert.Equal("sls-Wu", Assert.Single((await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{Url}/staff-lookup?filter=sls-")).Items).DisplayName);
        await PostAsync<PayStructureDto>(client, "api/app/pay-structures", new PayStructureCreateDto { Name = "sls-nurse" });
        Assert.Equal("sls-nurse", Assert.Single((await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{Url}/pay-structure-lookup?filter=sls-")).Items).DisplayName);
    }

    [Fact]
    public async Task Pay_items_go_through_crud_a_deduction_stays_negative_and_salaries_and_units_are_looked_up()
    {
        var client = factory.Client();
        var unit = await UnitAsync(client, "pit-fine");
        var structure = await PostAsync<PayStructureDto>(client, "api/app/pay-structures", new PayStructureCreateDto { Name = "pit-guard" });
        // The line is kept so the pay item below can be linked to a deduction line.
        var deduction = await LineAsync(client, structure.Id, unit.Id, 50, 1, 1, deduction: true);
        var salary = await PostAsync<SalaryDto>(client, Url, new SalaryCreateDto { Name = "pit-salary", PlannedCost = 500 });

        var fine = await PostAsync<PayItemDto>(client, "api/app/pay-items", new PayItemCreateDto { Name = "pit-late", SalaryId = salary.Id, PayUnitId = unit.Id, PayStructurePayUnitId = deduction.Id, Due = 50, ActualPaid = 50 });
        // The positive 50 sent for due and paid is stored as negative because the item is linked
        // to a deduction line; the server sets DisplayOrder to 1.
        Assert.Equal((1, -50m, -50m), (fine.DisplayOrder, fine.Due, fine.ActualPaid));
        var edit = new PayItemUpdateDto { Name = "pit-late", SalaryId = salary.Id, PayUnitId = unit.Id, PayStructurePayUnitId = deduction.Id, Due = 80, ActualPaid = 80, DisplayOrder = 1 };
        var edited = await (await client.PutAsJsonAsync($"api/app/pay-items/{fine.Id}", edit)).Content.ReadFromJsonAsync<PayItemDto>();
        // The sign rule also holds on update: 80 comes back as −80.
        Assert.Equal((-80m, -80m), (edited.Due, edited.ActualPaid));

        // actualPaidMax=0 still matches the item because its paid amount is negative.
        var nav = Assert.Single((await client.GetFromJsonAsync<PagedResultDto<PayItemWithNavigationPropertiesDto>>($"api/app/pay-items?salaryId={salary.Id}&actualPaidMax=0")).Items);
        Assert.Equal(("pit-salary", "pit-fine"), (nav.Salary.Name, nav.PayUnit.Name));
        Assert.Equal(salary.Id, Assert.Single((await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>("api/app/pay-items/salary-lookup?filter=pit-")).Items).Id);
        Assert.Equal(unit.Id, Assert.Single((await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>("api/app/pay-items/pay-unit-lookup?filter=pit-")).Items).Id);

        await client.DeleteAsync($"api/app/pay-items/{fine.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"api/app/pay-items/with-navigation-properties/{fine.Id}")).StatusCode);
    }
}
