/*
 * Covers school-leaving records and the certificates drawn for them. The first test creates a
 * record with two approvers, then checks the generated number and check code, the refusals, the
 * list and detail views, an update that swaps approvers, and a delete that also removes approvers
 * and approval records. The second renders certificates onto background images from the configured
 * images folder, compares pixels with the blank backgrounds, and checks a batch written to disk.
 * StudentAsync inserts each student and its term through repositories.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Xunit;
using Zaltavan.School.Approvals;
using Zaltavan.School.Shared;
using Zaltavan.School.Storage;
using Zaltavan.School.Students;
using Zaltavan.School.Terms;

using CertificateType = Zaltavan.School.Approvals.CertificateType;
using CreateCertificateInput = Zaltavan.School.Approvals.CreateCertificateInput;
namespace Zaltavan.School.Tests;

[Collection("api")]
public class LeaveSchoolsTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/leave-schools";
    private readonly HttpClient _client = factory.Client();

    private async Task<Guid> StudentAsync(string fullName)
    {
        var term = new Term { Id = Guid.NewGuid(), Name = fullName + " term", DisplayName = "高三" };
        // CheckInDate is the start of the span that Description1 reports. Remark appears in the
        // file name of a written certificate.
        var student = new Student { Id = Guid.NewGuid(), FullName = fullName, CheckInDate = new DateTime(2021, 9, 1), SerialNumber = "S-" + fullName, Remark = "Class 3", TermId = term.Id };
        await factory.InScopeAsync(async sp =>
        {
            await sp.GetRequiredService<IRepository<Term, Guid>>().InsertAsync(term);
            await sp.GetRequiredService<IRepository<Student, Guid>>().InsertAsync(student);
        });
        return student.Id;
    }

    /// <summary>
    /// Returns the approver user names sorted, so comparisons ignore server order.
    /// </summary>
    private async Task<string[]> ApproversAsync(Guid id) =>
        [.. (await _client.GetFromJsonAsync<PagedResultDto<ApproverWithNavigationPropertiesDto>>($"api/app/approvers?approvalId={id}&approvalType=1&approvalState=1")).Items.Select(x => x.AppUser.UserName).Order()];

    [Fact]
    public async Task A_leave_from_school_is_registered_once_viewed_with_descriptions_edited_and_deleted_with_its_approvals()
    {
        var student = await StudentAsync("lsc-Gao Wei");
        var (t1, t2, t3) = (await FollowsTests.UserAsync(factory, "lsc-t1"), await FollowsTests.UserAsync(factory, "lsc-t2"), await FollowsTests.UserAsync(factory, "lsc-t3"));
        var input = new LeaveSchoolCreateDto { StudentId = student, CheckoutTime = new DateTime(2024, 6, 30), Reason = "lsc-graduated", ApproverUserIds = [t1, t2] };
        var created = await (await _client.PostAsJsonAsync(Url, input)).Content.ReadFromJsonAsync<LeaveSchoolDto>();
        // Number must be today's date as yyyyMMdd followed by four digits. CheckCode must be six
        // digits with no leading zero.
        Assert.Matches($"^{DateTime.Now:yyyyMMdd}\\d{{4}}$", created.Number);
        Assert.Matches("^[1-9]\\d{5}$", created.CheckCode);
        Assert.Equal(["lsc-t1", "lsc-t2"], await ApproversAsync(created.Id));
        // Expects two approval records commented "Agreed", one for each approver given at
        // creation.
        Assert.Equal(2, (await _client.GetFromJsonAsync<PagedResultDto<ApprovalRecordDto>>($"api/app/approval-records?approvalId={created.Id}&comment=Agreed")).TotalCount);

        // Both posts must fail with 403. Repeating the same input breaks the already-left rule,
        // and an empty DTO fails the required-student check. The expected message is chosen by
        // whether StudentId is this student.
        foreach (var refused in new[] { input, new LeaveSchoolCreateDto() })
        {
            var response = await _client.PostAsJsonAsync(Url, refused);
            Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
            Assert.Contains(refused.StudentId == student ? "This student has already left school." : "The Student field is required.", await response.Content.ReadAsStringAsync());
        }

        var listed = Assert.Single((await _client.GetFromJsonAsync<PagedResultDto<LeaveSchoolWithNavigationPropertiesDto>>($"{Url}?studentId={student}&leaveSchoolType=0&filterText=lsc-grad")).Items);
        Assert.Equal(("lsc-Gao Wei", created.Number), (listed.Student.FullName, listed.LeaveSchool.Number));
        var seen = new HashSet<string>();
        // Description2 varies between reads, so the loop reads 20 times. The set of values seen
        // must be exactly the two expected sentences, while Description1 stays the same on every
        // read.
        for (var i = 0; i < 20; i++)
        {
            var view = await _client.GetFromJsonAsync<LeaveSchoolWithNavigationPropertiesDto>($"{Url}/with-navigation-properties/{created.Id}");
            // Worked case: the span is 1033 days, and 1033 × 24 = 24792, so the hour count must
            // match the whole days.
            Assert.StartsWith($"From {new DateTime(2021, 9, 1):D} to {new DateTime(2024, 6, 30):D}: 1033 days, 24792 hours with us. ", view.Description1);
            seen.Add(view.Description2);
        }
        Assert.Equal(["Keep learning.", "Stay in touch."], seen.Order());
        Assert.Equal(student, Assert.Single((await _client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{Url}/student-lookup?filter=lsc-Gao")).Items).Id);
        Assert.Equal(["lsc-t1", "lsc-t2", "lsc-t3"], (await _client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{Url}/app-user-lookup?filter=lsc-t")).Items.Select(x => x.DisplayName).Order());

        var updated = await (await _client.PutAsJsonAsync($"{Url}/{created.Id}", new LeaveSchoolUpdateDto { StudentId = student, LeaveSchoolType = LeaveSchoolType.Transfer, CheckoutTime = new DateTime(2024, 7, 1), Reason = "lsc-moved", ApproverUserIds = [t2, t3] })).Content.ReadFromJsonAsync<LeaveSchoolDto>();
        // Type and reason change, but Number and CheckCode must keep the values generated at
        // creation.
        Assert.Equal((LeaveSchoolType.Transfer, "lsc-moved", created.Number, created.CheckCode), (updated.LeaveSchoolType, updated.Reason, updated.Number, updated.CheckCode));
        Assert.Equal(["lsc-t2", "lsc-t3"], await ApproversAsync(created.Id));

        await _client.DeleteAsync($"{Url}/{created.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"{Url}/{created.Id}")).StatusCode);
        Assert.Empty(await ApproversAsync(created.Id));
        Assert.Equal(0, (await _client.GetFromJsonAsync<PagedResultDto<ApprovalRecordDto>>($"api/app/approval-records?approvalId={created.Id}")).TotalCount);
    }

    [Fact]
    public async Task Certificates_of_a_leave_from_school_are_drawn_per_type_downloaded_and_written_to_the_images_folder()
    {
        var student = await StudentAsync("lsc-Li Na");
        await _client.PostAsJsonAsync(Url, new LeaveSchoolCreateDto { StudentId = student, CheckoutTime = new DateTime(2024, 6, 30) });
        var images = factory.Services.GetRequiredService<IOptions<AppFolderOptions>>().Value.ImagesFolder;

        // Pixels changed from the blank background in the middle band (the description) and at the bottom left
        // (the issue date of a graduation, the serial number of an award).
        (bool, bool) Drawn(Image<Rgb24> image, string background)
        {
            using var blank = Image.Load<Rgb24>(Path.Combine(images, background));
            // Changed counts the pixels inside the half-open rectangle [x0, x1) × [y0, y1) that
            // differ from the blank background. The middle band must exceed 2000 changed pixels
            // and the bottom-left box 200.
            int Changed(int x0, int y0, int x1, int y1) => Enumerable.Range(y0, y1 - y0).Sum(y => Enumerable.Range(x0, x1 - x0).Count(x => image[x, y] != blank[x, y]));
            return (Changed(900, 1000, 2600, 1480) > 2000, Changed(700, 1500, 1800, 1760) > 200);
        }

        // Graduation and Award are expected to draw in both areas, Others only in the middle band.
        foreach (var (type, background, expected) in new[] { (CertificateType.Graduation, "certificate-graduation-bg.png", (true, true)), (CertificateType.Award, "certificate-award-bg.png", (true, true)), (CertificateType.Others, "certificate-others-bg.png", (true, false)) })
        {
            // The route returns a FileDto with a token instead of the image. The bytes are then
            // fetched from the temp-files stream route using the name, type and token.
            var file = await _client.GetFromJsonAsync<FileDto>($"{Url}/certificate?studentId={student}&certificateType={(int)type}&issueDate=2024-07-01");
            Assert.Equal(("image/png", true), (file.FileType, file.FileName.StartsWith("certificate-lsc-Li Na-")));
            var download = await _client.GetAsync($"api/app/temp-files/stream?fileName={file.FileName}&fileType={file.FileType}&fileToken={file.FileToken}");
            using var image = Image.Load<Rgb24>(await download.Content.ReadAsByteArrayAsync());
            Assert.Equal(expected, Drawn(image, background));
        }

        // A fresh GUID in "N" form makes the batch folder unique, so the cleanup deletes only what
        // this test wrote.
        var batch = "lsc-batch-" + Guid.NewGuid().ToString("N");
        var written = await (await _client.PostAsJsonAsync($"{Url}/certificate", new CreateCertificateInput { StudentId = student, CertificateType = CertificateType.Award, ZipFileName = batch })).Content.ReadFromJsonAsync<FileDto>();
        var folder = Path.Combine(images, "certificates", "host", batch);
        try
        {
            // Expects the file under images/certificates/host/<batch>/<today as yyyy-MM-dd>/, with
            // a name that starts with the full name followed by Remark.
            var path = Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd"), written.FileName);
            Assert.StartsWith("lsc-Li Na-Class 3-", written.FileName);
            using var image = Image.Load<Rgb24>(path);
            Assert.Equal((true, true), Drawn(image, "certificate-award-bg.png"));
        }
        finally
        {
            // Deleting the folder recursively in finally removes the written certificate even when
            // an assertion fails.
            Directory.Delete(folder, true);
        }
    }
}
