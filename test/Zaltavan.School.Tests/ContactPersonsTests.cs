/*
 * Checks the contact-person endpoints for one student: create, listing by student and by a text
 * filter, update, navigation read, delete and the student lookup. It also covers an export that
 * returns a temporary file token rather than the bytes. Students are inserted straight into their
 * repository through a helper that other test classes can call too.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using ClosedXML.Excel;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Xunit;
using Zaltavan.School.Contacts;
using Zaltavan.School.Shared;
using Zaltavan.School.Students;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class ContactPersonsTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/contact-persons";

    /// <summary>
    /// Inserts a student inside a service scope from the factory, optionally tied to an app user,
    /// and returns its id without going through the API.
    /// </summary>
    internal static async Task<Guid> StudentAsync(SchoolApiFactory factory, string fullName, Guid? appUserId = null)
    {
        var student = new Student { Id = Guid.NewGuid(), FullName = fullName, AppUserId = appUserId };
        await factory.InScopeAsync(sp => sp.GetRequiredService<IRepository<Student, Guid>>().InsertAsync(student));
        return student.Id;
    }

    [Fact]
    public async Task Contact_persons_of_a_student_are_created_filtered_updated_and_deleted()
    {
        var client = factory.Client();
        var student = await StudentAsync(factory, "cpt-Li Ming");
        var father = await (await client.PostAsJsonAsync(Url, new ContactPersonCreateDto { FullName = "cpt-Li Wei", PhoneNumber = "13800000001", ContactPersonType = ContactPersonType.Father, IsPrimary = true, StudentId = student, IsSendRegistrationSms = true })).Content.ReadFromJsonAsync<ContactPersonDto>();
        await client.PostAsJsonAsync(Url, new ContactPersonCreateDto { FullName = "cpt-Wang Fang", PhoneNumber = "13800000002", ContactPersonType = ContactPersonType.Mother, DisplayOrder = 1, StudentId = student });

        var all = await client.GetFromJsonAsync<PagedResultDto<ContactPersonWithNavigationPropertiesDto>>($"{Url}?studentId={student}");
        // The father keeps the default display order and the mother has order 1, and the list
        // returns the father first.
        Assert.Equal(["cpt-Li Wei", "cpt-Wang Fang"], all.Items.Select(x => x.ContactPerson.FullName));
        // The text filter matches part of the mother's phone number, and isPrimary=false would
        // exclude the father in any case.
        var mother = Assert.Single((await client.GetFromJsonAsync<PagedResultDto<ContactPersonWithNavigationPropertiesDto>>($"{Url}?filterText=0000002&isPrimary=false")).Items);
        Assert.Equal(ContactPersonType.Mother, mother.ContactPerson.ContactPersonType);

        // The update changes the phone number and the type and asks for the registration SMS to be
        // sent again. The navigation read then also shows the student's name.
        await client.PutAsJsonAsync($"{Url}/{father.Id}", new ContactPersonUpdateDto { FullName = "cpt-Li Wei", PhoneNumber = "13900000009", ContactPersonType = ContactPersonType.Guardian, StudentId = student, IsReSendRegistrationSms = true });
        var nav = await client.GetFromJsonAsync<ContactPersonWithNavigationPropertiesDto>($"{Url}/with-navigation-properties/{father.Id}");
        Assert.Equal(("13900000009", ContactPersonType.Guardian, "cpt-Li Ming"), (nav.ContactPerson.PhoneNumber, nav.ContactPerson.ContactPersonType, nav.Student.FullName));
        await client.DeleteAsync($"{Url}/{father.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Url}/{father.Id}")).StatusCode);

        await StudentAsync(factory, "cpt-Li Hua");
        var students = await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{Url}/student-lookup?filter=cpt-Li");
        // The lookup returns both "cpt-Li" students. Their order is not relied on, so the names
        // are sorted before comparing.
        Assert.Equal(["cpt-Li Hua", "cpt-Li Ming"], students.Items.Select(x => x.DisplayName).Order());
    }

    [Fact]
    public async Task Contact_persons_export_to_an_xlsx_downloaded_by_its_token()
    {
        var client = factory.Client();
        var student = await StudentAsync(factory, "cpx-Zhao Lei");
        await client.PostAsJsonAsync(Url, new ContactPersonCreateDto { FullName = "cpx-Zhao Gang", PhoneNumber = "13700000001", ContactPersonType = ContactPersonType.Father, IsPrimary = true, StudentId = student });
        await client.PostAsJsonAsync(Url, new ContactPersonCreateDto { FullName = "cpx-Sun Li", PhoneNumber = "13700000002", ContactPersonType = ContactPersonType.Mother, DisplayOrder = 1, StudentId = student });

        // The export answers with a FileDto. Its name, type and token are passed to the temp-files
        // stream endpoint to get the bytes.
        var file = await client.GetFromJsonAsync<FileDto>($"{Url}/as-excel-file?studentId={student}&skipCount=1");
        var bytes = await client.GetByteArrayAsync($"api/app/temp-files/stream?fileName={file.FileName}&fileType={file.FileType}&fileToken={file.FileToken}");
        using var workbook = new XLWorkbook(new MemoryStream(bytes));
        var sheet = workbook.Worksheets.First();
        // Row 1 holds the five headers. Further down, the type is written as its enum name and the
        // primary flag as "True".
        Assert.Equal(["Full name", "Phone number", "Contact person type", "Primary", "Student name"], Enumerable.Range(1, 5).Select(c => sheet.Cell(1, c).GetString()));
        // skipCount=1 is sent, yet row 2 still holds the first contact and row 3 the second, so
        // the export does not apply that paging.
        Assert.Equal(["cpx-Zhao Gang", "13700000001", "Father", "True", "cpx-Zhao Lei"], Enumerable.Range(1, 5).Select(c => sheet.Cell(2, c).GetString()));
        Assert.Equal("Mother", sheet.Cell(3, 3).GetString());
    }
}
