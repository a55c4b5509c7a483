/*
 * Tests referrals, their settlements and settlement notes over HTTP. Supporting rows (users,
 * students, payment methods, charge items) are written straight to repositories inside a service
 * scope rather than through the API. A referral's maximum settlement amount follows BasicAmount ×
 * Point / 100. Its settled amount counts paid settlements less refunds. Settlement numbers are
 * built by the server from the category code or RS, the date and a four-digit counter. Helpers
 * wrap the common POSTs and share one client created with the test class.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using OfficeOpenXml;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;
using Xunit;
using Zaltavan.FM.Charges;
using Zaltavan.FM.Payments;
using Zaltavan.School.Referrals;
using Zaltavan.School.Shared;
using Zaltavan.School.Students;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class ReferralsTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/referrals", Settlements = "api/app/referral-settlements", Notes = "api/app/referral-settlement-notes";
    private readonly HttpClient _client = factory.Client();

    /// <summary>
    /// Reads the reply as T whatever the status code.
    /// </summary>
    private async Task<T> PostAsync<T>(string url, object input) => await (await _client.PostAsJsonAsync(url, input)).Content.ReadFromJsonAsync<T>();

    private Task<T> GetAsync<T>(string url) => _client.GetFromJsonAsync<T>(url);

    /// <summary>
    /// Inserts the entity through its generic repository in a scope from the factory and returns
    /// the object that was passed in.
    /// </summary>
    private async Task<T> InsertAsync<T>(T entity) where T : Volo.Abp.Domain.Entities.Entity<Guid>
    {
        await factory.InScopeAsync(sp => sp.GetRequiredService<IRepository<T, Guid>>().InsertAsync(entity));
        return entity;
    }

    /// <summary>
    /// Type defaults to Student, with no category and no user, which is the plain referral b below.
    /// </summary>
    private Task<ReferralDto> ReferralAsync(string keyResult, decimal basicAmount, int point, ReferralType type = ReferralType.Student, Guid? categoryId = null, Guid? userId = null) =>
        PostAsync<ReferralDto>(Url, new ReferralCreateDto { KeyResult = keyResult, BasicAmount = basicAmount, Point = point, ReferralType = type, ReferralCategoryId = categoryId, AppUserId = userId });

    /// <summary>
    /// Settlements start UnPaid unless told otherwise; a null referralId creates a settlement with
    /// no referral.
    /// </summary>
    private Task<ReferralSettlementDto> SettleAsync(Guid? referralId, decimal amount, PaymentStatus state = PaymentStatus.UnPaid, decimal? refunded = null) =>
        PostAsync<ReferralSettlementDto>(Settlements, new ReferralSettlementCreateDto { ReferralId = referralId, SettlementAmount = amount, PaymentState = state, RefundedAmount = refunded });

    private Task<ReferralCategoryDto> CategoryAsync(string name, string code, ReferralType type) =>
        PostAsync<ReferralCategoryDto>("api/app/referral-categories", new ReferralCategoryCreateDto { Name = name, Code = code, ReferralType = type, IsActive = true });

    [Fact]
    public async Task Referrals_are_kept_listed_with_their_amounts_summed_and_looked_up()
    {
        var agents = await CategoryAsync("rf-agents", "RFA", ReferralType.Agent);
        await CategoryAsync("rf-pupils", "RFP", ReferralType.Student);
        var user = await InsertAsync(new IdentityUser(Guid.NewGuid(), "rf-user-1", "rf1@school.local"));
        await InsertAsync(new IdentityUser(Guid.NewGuid(), "rf-user-2", "rf2@school.local"));
        await InsertAsync(new Student { FullName = "rf-Li Lei" });
        await InsertAsync(new Student { FullName = "rf-Han Mei" });
        // For a, 2000 × 15 / 100 gives a maximum of 300; for b, 1000 × 10 / 100 gives 100. Only a
        // gets a paid settlement, of 100.
        var a = await ReferralAsync("rf-new pupil A", 2000, 15, ReferralType.Agent, agents.Id, user.Id);
        var b = await ReferralAsync("rf-new pupil B", 1000, 10);
        await SettleAsync(a.Id, 100, PaymentStatus.Paid);

        // referralType=2 selects the Agent referral a and not the Student referral b; the category
        // lookup below uses 0 for Student.
        var found = Assert.Single((await GetAsync<PagedResultDto<ReferralWithNavigationPropertiesDto>>($"{Url}?filterText=rf-new&referralType=2")).Items);
        Assert.Equal(("rf-user-1", "rf-agents", 100m, 300m), (found.AppUser.UserName, found.ReferralCategory.Name, found.CumulativeSettlementAmount, found.MaximumSettlementAmount));
        // Sorting by BasicAmount puts b (1000) before a (2000). maxResultCount=1 returns only b,
        // while TotalCount still counts both.
        var page = await GetAsync<PagedResultDto<ReferralWithNavigationPropertiesDto>>($"{Url}?keyResult=rf-new&sorting=Referral.BasicAmount&maxResultCount=1");
        Assert.Equal((2, b.Id), (page.TotalCount, Assert.Single(page.Items).Referral.Id));
        // The summary covers both referrals despite skipCount=1. Accrued is 300 + 100 = 400,
        // settled is a's paid 100, and the balance due is 400 − 100 = 300.
        var summary = await GetAsync<ReferralSettlementSummaryDto>($"{Url}/settlement-summary?keyResult=rf-new&skipCount=1");
        Assert.Equal((100m, 400m, 300m), (summary.SettledAmount, summary.AccruedAmount, summary.BalanceDue));

        // Raising Point from 10 to 20 doubles b's maximum to 1000 × 20 / 100 = 200.
        await _client.PutAsJsonAsync($"{Url}/{b.Id}", new ReferralUpdateDto { KeyResult = "rf-new pupil B", BasicAmount = 1000, Point = 20 });
        Assert.Equal(200m, (await GetAsync<ReferralWithNavigationPropertiesDto>($"{Url}/with-navigation-properties/{b.Id}")).MaximumSettlementAmount);
        await _client.DeleteAsync($"{Url}/{b.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"{Url}/{b.Id}")).StatusCode);

        // Both students were inserted straight into the repository, so this lookup reads them
        // without any create through the API.
        Assert.Equal(2, (await GetAsync<PagedResultDto<LookupDto<Guid>>>($"{Url}/student-lookup?filter=rf-")).TotalCount);
        Assert.Equal("rf-user-1", Assert.Single((await GetAsync<PagedResultDto<LookupDto<Guid>>>($"{Url}/app-user-lookup?filter=rf-user&maxResultCount=1")).Items).DisplayName);
        Assert.Equal(["rf-agents", "rf-pupils"], (await GetAsync<PagedResultDto<LookupDto<Guid>>>($"{Url}/referral-category-lookup?filter=rf-")).Items.Select(x => x.DisplayName).Order());
        // referralType=0 narrows the category lookup to the Student category rf-pupils.
        Assert.Equal("rf-pupils", Assert.Single((await GetAsync<PagedResultDto<LookupDto<Guid>>>($"{Url}/referral-category-lookup?filter=rf-&referralType=0")).Items).DisplayName);
    }

    [Fact]
    public async Task Settlements_are_numbered_by_the_server_and_the_settled_amount_counts_paid_ones_less_refunds()
    {
        var category = await CategoryAsync("sn-category", "SNC", ReferralType.Staff);
        var referral = await ReferralAsync("sn-referral", 1000, 10, ReferralType.Staff, category.Id);
        // The expected numbers embed today's local date in yyyyMMdd form, read before the
        // settlements are created.
        var day = DateTime.Now.ToString("yyyyMMdd");
        // With category code SNC the first two settlements get counters 0001 and 0002; the unpaid
        // third uses the next counter.
        var first = await SettleAsync(referral.Id, 100, PaymentStatus.Paid);
        var second = await SettleAsync(referral.Id, 50, PaymentStatus.Paid, 20);
        var third = await SettleAsync(referral.Id, 70);
        Assert.Equal(["SNC" + day + "0001", "SNC" + day + "0002"], new[] { first.SettlementNumber, second.SettlementNumber });
        Assert.NotNull(first.PaidTime);
        // A settlement without a referral has no category code, so its prefix is RS.
        Assert.Matches("^RS" + day + @"\d{4}$", (await SettleAsync(null, 1)).SettlementNumber);

        // Paid settlements less refunds give 100 + (50 − 20) = 130; the unpaid 70 is left out.
        Assert.Equal(130m, (await GetAsync<ReferralWithNavigationPropertiesDto>($"{Url}/with-navigation-properties/{referral.Id}")).CumulativeSettlementAmount);
        await _client.DeleteAsync($"{Settlements}/{third.Id}");
        // After the third is deleted the next number is 0004, so a deleted settlement's counter is
        // not handed out again.
        Assert.Equal("SNC" + day + "0004", (await SettleAsync(referral.Id, 1)).SettlementNumber);
    }

    [Fact]
    public async Task Settlements_are_checked_against_charge_items_exported_to_excel_edited_and_deleted()
    {
        var referral = await ReferralAsync("st-referral one", 1000, 10);
        await ReferralAsync("st-referral two", 500, 10);
        // Both settlements start UnPaid; only the first gets a matching charge item below.
        var paid = await SettleAsync(referral.Id, 50);
        var open = await SettleAsync(referral.Id, 40);
        var cash = await InsertAsync(new PaymentMethod { Name = "st-cash" });
        // The charge item's TransactionNumber equals the first settlement's number, which ties the
        // two together.
        await InsertAsync(new ChargeItem { TransactionNumber = paid.SettlementNumber, SerialNumber = "st-CH-1", Description = "st-fee", PaymentMethodId = cash.Id });

        // Ordering by settlement number puts the first settlement at index 0.
        var list = (await GetAsync<PagedResultDto<ReferralSettlementWithNavigationPropertiesDto>>($"{Settlements}?referralId={referral.Id}")).Items.OrderBy(x => x.ReferralSettlement.SettlementNumber).ToList();
        // The matched settlement reads as account-checked and Paid, with the charge item's serial
        // and payment method, although it was created UnPaid.
        Assert.Equal((true, "st-CH-1", "st-cash", PaymentStatus.Paid, 1000m), (list[0].IsAccountChecked, list[0].ChargeItemNumber, list[0].PaymentMethodName, list[0].ReferralSettlement.PaymentState, list[0].Referral.BasicAmount));
        Assert.Equal((false, PaymentStatus.UnPaid), (list[1].IsAccountChecked, list[1].ReferralSettlement.PaymentState));
        // The single GET also reports Paid, along with the payment method id of the charge item.
        var stored = await GetAsync<ReferralSettlementDto>($"{Settlements}/{paid.Id}");
        Assert.Equal((PaymentStatus.Paid, cash.Id), (stored.PaymentState, stored.PaymentMethodId));

        // Switching to Paid through an update sets PaidTime and keeps the existing settlement
        // number.
        var edited = await (await _client.PutAsJsonAsync($"{Settlements}/{open.Id}", new ReferralSettlementUpdateDto { ReferralId = referral.Id, SettlementAmount = 45, PaymentState = PaymentStatus.Paid, Description = "st-late" })).Content.ReadFromJsonAsync<ReferralSettlementDto>();
        Assert.Equal((45m, true, open.SettlementNumber), (edited.SettlementAmount, edited.PaidTime.HasValue, edited.SettlementNumber));

        // Asks the server for an export and downloads the file from the temp-files stream with the
        // returned name, type and token, using a client from factory.Client(null). It then opens
        // the worksheet named "Referral settlements".
        async Task<ExcelWorksheet> ExportAsync(string query)
        {
            var file = await GetAsync<FileDto>($"{Settlements}/as-excel-file?{query}");
            var download = await factory.Client(null).GetAsync($"api/app/temp-files/stream?fileName={file.FileName}&fileType={file.FileType}&fileToken={file.FileToken}");
            return new ExcelPackage(new MemoryStream(await download.Content.ReadAsByteArrayAsync())).Workbook.Worksheets["Referral settlements"];
        }
        // skipCount=1 does not drop a row from the export: row 2 still holds the first settlement
        // and row 3 the edited one.
        var sheet = await ExportAsync($"referralId={referral.Id}&sorting=ReferralSettlement.SettlementNumber&skipCount=1");
        Assert.Equal(("Settlement number", "Payment method", paid.SettlementNumber), (sheet.Cells[1, 1].Text, sheet.Cells[1, 7].Text, sheet.Cells[2, 1].Text));
        // Column 4 holds 0.05, which is 50 / 1000, the settlement amount over the referral's basic
        // amount.
        Assert.Equal((0.05m, "Paid", "st-cash", "Student referral"), (Convert.ToDecimal(sheet.Cells[2, 4].Value), sheet.Cells[2, 6].Text, sheet.Cells[2, 7].Text, sheet.Cells[2, 10].Text));
        Assert.Equal((45m, "st-late"), (Convert.ToDecimal(sheet.Cells[3, 2].Value), sheet.Cells[3, 9].Text));
        // A settlement with no referral exports its amount, with the referral columns 3, 4 and 10
        // left blank.
        var none = (await ExportAsync($"settlementNumber={(await SettleAsync(null, 30)).SettlementNumber}")).Cells;
        Assert.Equal((30m, "", "", ""), (Convert.ToDecimal(none[2, 2].Value), none[2, 3].Text, none[2, 4].Text, none[2, 10].Text));

        // Both st- referrals come back, although only one of them has settlements.
        Assert.Equal(2, (await GetAsync<PagedResultDto<LookupDto<Guid?>>>($"{Settlements}/referral-lookup?filter=st-referral")).TotalCount);
        await _client.DeleteAsync($"{Settlements}/{open.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"{Settlements}/{open.Id}")).StatusCode);
    }

    [Fact]
    public async Task Settlement_notes_are_kept_listed_with_their_settlement_and_the_settlements_looked_up()
    {
        // Both settlements have no referral, so their numbers use the RS prefix; a note needs only
        // a settlement.
        var settlement = await SettleAsync(null, 10);
        var other = await SettleAsync(null, 20);
        var note = await PostAsync<ReferralSettlementNoteDto>(Notes, new ReferralSettlementNoteCreateDto { Note = "nt-called parent", ReferralSettlementId = settlement.Id });
        await PostAsync<ReferralSettlementNoteDto>(Notes, new ReferralSettlementNoteCreateDto { Note = "nt-sent receipt", ReferralSettlementId = other.Id });

        Assert.Equal(2, (await GetAsync<PagedResultDto<ReferralSettlementNoteWithNavigationPropertiesDto>>($"{Notes}?filterText=nt-")).TotalCount);
        // The referralSettlementId filter keeps just the note on the first settlement, and the
        // navigation property carries that settlement's number.
        var found = Assert.Single((await GetAsync<PagedResultDto<ReferralSettlementNoteWithNavigationPropertiesDto>>($"{Notes}?note=nt-&referralSettlementId={settlement.Id}")).Items);
        Assert.Equal(settlement.SettlementNumber, found.ReferralSettlement.SettlementNumber);

        // The update moves the note to the other settlement.
        await _client.PutAsJsonAsync($"{Notes}/{note.Id}", new ReferralSettlementNoteUpdateDto { Note = "nt-called again", ReferralSettlementId = other.Id });
        var nav = await GetAsync<ReferralSettlementNoteWithNavigationPropertiesDto>($"{Notes}/with-navigation-properties/{note.Id}");
        Assert.Equal(("nt-called again", other.SettlementNumber), (nav.ReferralSettlementNote.Note, nav.ReferralSettlement.SettlementNumber));
        await _client.DeleteAsync($"{Notes}/{note.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"{Notes}/{note.Id}")).StatusCode);

        // The settlement lookup matches on the settlement number text and returns nullable ids.
        var lookup = await GetAsync<PagedResultDto<LookupDto<Guid?>>>($"{Notes}/referral-settlement-lookup?filter={other.SettlementNumber}");
        Assert.Equal(other.Id, Assert.Single(lookup.Items).Id);
    }
}
