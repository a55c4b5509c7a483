/*
 * Drives the student API and its neighbours (student classes, class histories, lookups, serial
 * numbers, Excel export and import, file upload and download, attachments and certificates) over
 * HTTP against the shared test host. Small helpers post and read JSON, create classes through the
 * API, and add entities straight into SchoolDbContext when a test needs rows it does not create
 * through an endpoint. Refused business rules come back as 403 with the text under error.message,
 * which RefusedAsync extracts. Each test uses its own name prefix, so filterText queries only see
 * that test's students.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using MiniExcelLibs;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Identity;
using Volo.CmsKit.Tags;
using Xunit;
using Zaltavan.School.Ages;
using Zaltavan.School.AppFileDescriptors;
using Zaltavan.School.Approvals;
using Zaltavan.School.Attachments;
using Zaltavan.School.Bunks;
using Zaltavan.School.Classes;
using Zaltavan.School.Contacts;
using Zaltavan.School.EntityFrameworkCore;
using Zaltavan.School.Grades;
using Zaltavan.School.Referrals;
using Zaltavan.School.Rooms;
using Zaltavan.School.SchoolGrades;
using Zaltavan.School.Schools;
using Zaltavan.School.Shared;
using Zaltavan.School.Storage;
using Zaltavan.School.Students;
using Zaltavan.School.Terms;
using File = EasyAbp.FileManagement.Files.File;
using CertificateType = Zaltavan.School.Students.CertificateType;
using CreateCertificateInput = Zaltavan.School.Students.CreateCertificateInput;

namespace Zaltavan.School.Tests;

/// <summary>
/// Joins the xUnit "api" collection, so these tests do not run in parallel with other classes in
/// that collection.
/// </summary>
[Collection("api")]
public class StudentsTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/students";
    /// <summary>
    /// xUnit builds a new class instance for every test, so each test gets its own client from the
    /// factory.
    /// </summary>
    private readonly HttpClient _client = factory.Client();

    /// <summary>
    /// Reads the body as T without checking the status code, so steps that expect a failure call
    /// _client directly and inspect the response.
    /// </summary>
    private async Task<T> PostAsync<T>(string url, object input) => await (await _client.PostAsJsonAsync(url, input)).Content.ReadFromJsonAsync<T>();

    private Task<T> GetAsync<T>(string url) => _client.GetFromJsonAsync<T>(url);

    /// <summary>
    /// DisplayName copies the name and the class is always active; the optional code is what
    /// serial-number generation reads from the class.
    /// </summary>
    private async Task<Guid> ClassAsync(string name, string code = null) =>
        (await PostAsync<ClassDto>("api/app/classes", new ClassCreateDto { Name = name, DisplayName = name, Code = code, IsActive = true })).Id;

    /// <summary>
    /// Adds any mix of entity types and saves them in one SaveChangesAsync inside a fresh scope,
    /// for seed rows such as tags, leaves, terms, grades and files.
    /// </summary>
    private Task InsertAsync(params object[] entities) => factory.InScopeAsync(async sp =>
    {
        var db = sp.GetRequiredService<SchoolDbContext>();
        db.AddRange(entities);
        await db.SaveChangesAsync();
    });

    /// <summary>
    /// Fails the test unless the response is 403, then pulls the message string out of the error
    /// object so callers can compare the exact rule text.
    /// </summary>
    private static async Task<string> RefusedAsync(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
        return (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("error").GetProperty("message").GetString();
    }

    /// <summary>
    /// Fetches a temp file by the name, type and token the export returned, then reads its sheet
    /// with the first row as headers, so each row is a dictionary keyed by column title.
    /// </summary>
    private async Task<List<IDictionary<string, object>>> ExcelRowsAsync(FileDto file)
    {
        var bytes = await _client.GetByteArrayAsync($"api/app/temp-files/stream?fileName={file.FileName}&fileType={file.FileType}&fileToken={file.FileToken}");
        return new System.IO.MemoryStream(bytes).Query(useHeaderRow: true).Cast<IDictionary<string, object>>().ToList();
    }

    [Fact]
    public async Task Student_classes_and_class_histories_go_through_crud_with_filters()
    {
        var (ann, math, art) = (await ContactPersonsTests.StudentAsync(factory, "scl-Ann"), await ClassAsync("scl-math"), await ClassAsync("scl-art"));
        // The math class is the active major class, while the art class keeps the defaults and
        // only gets a reason and a display order.
        var major = await PostAsync<StudentClassDto>("api/app/student-classes", new StudentClassCreateDto { StudentId = ann, ClassId = math, IsMajor = true, IsActive = true, CheckInReason = "scl-new" });
        await _client.PostAsJsonAsync("api/app/student-classes", new StudentClassCreateDto { StudentId = ann, ClassId = art, CheckInReason = "scl-extra", DisplayOrder = 2 });
        // The isMajor filter drops the art row, leaving only math together with the student and
        // class names.
        var majors = await GetAsync<PagedResultDto<StudentClassDto>>($"api/app/student-classes?studentId={ann}&isMajor=true");
        Assert.Equal(("scl-Ann", "scl-math"), (Assert.Single(majors.Items).StudentName, majors.Items[0].ClassName));
        // The "scl-" text filter matches both rows created above.
        Assert.Equal(2, (await GetAsync<PagedResultDto<StudentClassDto>>("api/app/student-classes?filterText=scl-")).TotalCount);

        await _client.PutAsJsonAsync($"api/app/student-classes/{major.Id}", new StudentClassUpdateDto { StudentId = ann, ClassId = math, CheckOutReason = "scl-moved", IsActive = false });
        var updated = await GetAsync<StudentClassDto>($"api/app/student-classes/{major.Id}");
        Assert.Equal(("scl-moved", true), (updated.CheckOutReason, updated.IsActive));
        await _client.DeleteAsync($"api/app/student-classes/{major.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"api/app/student-classes/{major.Id}")).StatusCode);

        const string histories = "api/app/student-class-histories";
        // Two histories at different times; the upper bound on ChangedTime below keeps only the
        // earlier art entry.
        var joined = await PostAsync<StudentClassHistoryDto>(histories, new StudentClassHistoryCreateDto { StudentId = ann, ClassId = art, Reason = "sch-joined", ChangedTime = new DateTime(2024, 9, 1) });
        await _client.PostAsJsonAsync(histories, new StudentClassHistoryCreateDto { StudentId = ann, ClassId = math, Reason = "sch-joined", ChangedTime = new DateTime(2025, 3, 1) });
        var early = await GetAsync<PagedResultDto<StudentClassHistoryDto>>($"{histories}?reason=sch-&changedTimeMax=2025-01-01");
        Assert.Equal(("scl-Ann", "scl-art"), (Assert.Single(early.Items).StudentName, early.Items[0].ClassName));
        // The update resends the original ChangedTime and changes only the reason.
        await _client.PutAsJsonAsync($"{histories}/{joined.Id}", new StudentClassHistoryUpdateDto { StudentId = ann, ClassId = art, Reason = "sch-fixed", ChangedTime = joined.ChangedTime });
        Assert.Equal("sch-fixed", (await GetAsync<StudentClassHistoryDto>($"{histories}/{joined.Id}")).Reason);
        await _client.DeleteAsync($"{histories}/{joined.Id}");
        // Deleting the first history leaves only the math entry for Ann.
        Assert.Equal(1, (await GetAsync<PagedResultDto<StudentClassHistoryDto>>($"{histories}?studentId={ann}")).TotalCount);
    }

    [Fact]
    public async Task A_student_gets_an_account_a_class_with_its_history_and_registration_points_then_is_updated_and_deleted()
    {
        var (math, art, music) = (await ClassAsync("stu-math"), await ClassAsync("stu-art"), await ClassAsync("stu-music"));
        // IsCreateUser with a phone number creates a login account named after the phone, and
        // ClassId makes math the major class and records an Enroll history.
        var li = await PostAsync<StudentDto>(Url, new StudentCreateDto { Surname = "Li", Name = "Lei", FullName = "stu-Li Lei", PhoneNumber = "13600000001", ClassId = math, IsCreateUser = true });
        // The by-user endpoint finds the student through the id of the account just created.
        Assert.Equal(li.Id, (await GetAsync<StudentDto>($"{Url}/by-user/{li.AppUserId}")).Id);
        // A client signed in as the new account is refused the student list with 401.
        Assert.Equal(HttpStatusCode.Unauthorized, (await factory.Client("13600000001", "1q2w3E!").GetAsync(Url)).StatusCode);
        // A second student with the same phone and IsCreateUser is refused, because the account
        // name derived from the phone already exists.
        Assert.Equal("Username '13600000001' is already taken.", await RefusedAsync(await _client.PostAsJsonAsync(Url, new StudentCreateDto { FullName = "stu-Li Two", PhoneNumber = "13600000001", IsCreateUser = true })));
        var listed = Assert.Single((await GetAsync<PagedResultDto<StudentWithNavigationPropertiesDto>>($"{Url}?filterText=stu-Li")).Items);
        // A new student shows 10 points and a single major class row for math.
        Assert.Equal((10, "stu-math", true), (listed.PointsBalance, Assert.Single(listed.StudentClasses).ClassName, listed.StudentClasses[0].IsMajor));
        var history = Assert.Single((await GetAsync<PagedResultDto<StudentClassHistoryDto>>($"api/app/student-class-histories?studentId={li.Id}")).Items);
        Assert.Equal((math, StudentClassChangeType.Enroll), (history.ClassId, history.ChangeType));

        // Art is added as a second major class directly, which sets up the rule check that
        // follows.
        await _client.PostAsJsonAsync("api/app/student-classes", new StudentClassCreateDto { StudentId = li.Id, ClassId = art, IsMajor = true, IsActive = true });
        var edit = new StudentUpdateDto { Surname = "Li", Name = "Lei", FullName = "stu-Li Lei", PhoneNumber = "13600000002", AppUserId = li.AppUserId, AssignedClassIds = [math, art], ConcurrencyStamp = li.ConcurrencyStamp };
        // Keeping both math and art assigned while both are major breaks the one-major rule, so
        // the update is refused.
        Assert.Equal("A student can have only one major class.", await RefusedAsync(await _client.PutAsJsonAsync($"{Url}/{li.Id}", edit)));
        (edit.AssignedClassIds, edit.CancelledClassIds, edit.SerialNumber, edit.Gender) = ([math, music], [art], "stu-007", Gender.Female);
        // This retry cancels art and adds music. The response keeps math as ClassId and an empty
        // SerialNumber, so the serial number in the update input is not stored.
        var updated = await (await _client.PutAsJsonAsync($"{Url}/{li.Id}", edit)).Content.ReadFromJsonAsync<StudentDto>();
        Assert.Equal((math, ""), (updated.ClassId, updated.SerialNumber));
        listed = Assert.Single((await GetAsync<PagedResultDto<StudentWithNavigationPropertiesDto>>($"{Url}?filterText=stu-Li")).Items);
        // After the update the student lists math and music, with art gone.
        Assert.Equal(["stu-math", "stu-music"], listed.StudentClasses.Select(c => c.ClassName));
        // Changing the phone number also renames the linked account.
        Assert.Equal("13600000002", (await GetAsync<StudentWithNavigationPropertiesDto>($"{Url}/with-navigation-properties/{li.Id}")).AppUser.UserName);

        var wang = await PostAsync<StudentDto>(Url, new StudentCreateDto { FullName = "stu-Wang" });
        // Wang has no account yet; IsReCreateUser with a phone creates one named after that phone.
        var account = new StudentUpdateDto { FullName = "stu-Wang", PhoneNumber = "13600000003", IsReCreateUser = true, ConcurrencyStamp = wang.ConcurrencyStamp };
        var withAccount = await (await _client.PutAsJsonAsync($"{Url}/{wang.Id}", account)).Content.ReadFromJsonAsync<StudentDto>();
        Assert.Equal("13600000003", (await GetAsync<StudentWithNavigationPropertiesDto>($"{Url}/with-navigation-properties/{wang.Id}")).AppUser.UserName);
        // As with Li, the new account gets 401 on the student list.
        Assert.Equal(HttpStatusCode.Unauthorized, (await factory.Client("13600000003", "1q2w3E!").GetAsync(Url)).StatusCode);
        (account.IsReCreateUser, account.AppUserId) = (false, withAccount.AppUserId);
        // The stamp was consumed by the previous PUT, so sending it again yields 409.
        Assert.Equal(HttpStatusCode.Conflict, (await _client.PutAsJsonAsync($"{Url}/{wang.Id}", account)).StatusCode);
        (account.ConcurrencyStamp, account.PhoneNumber) = (null, null);
        // A null stamp is accepted, and a null phone leaves the account name unchanged, as the
        // next check confirms.
        Assert.Equal(HttpStatusCode.OK, (await _client.PutAsJsonAsync($"{Url}/{wang.Id}", account)).StatusCode);
        Assert.Equal("13600000003", (await GetAsync<StudentWithNavigationPropertiesDto>($"{Url}/with-navigation-properties/{wang.Id}")).AppUser.UserName);

        // A second student may point at Li's account, and by-user then returns this newer student.
        var again = await PostAsync<StudentDto>(Url, new StudentCreateDto { FullName = "stu-Li Again", AppUserId = li.AppUserId });
        Assert.Equal(again.Id, (await GetAsync<StudentDto>($"{Url}/by-user/{li.AppUserId}")).Id);
        await _client.DeleteAsync($"{Url}/{li.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"{Url}/{li.Id}")).StatusCode);
    }

    [Fact]
    public async Task The_list_filters_by_tag_and_points_and_brings_bunk_contacts_referrals_and_leaves()
    {
        var room = await PostAsync<RoomDto>("api/app/rooms", new RoomCreateDto { Name = "stl-301" });
        var bunk = await PostAsync<BunkDto>("api/app/bunks", new BunkCreateDto { Number = "1", Name = "stl-301-1", RoomId = room.Id });
        // Wang gets an account, a dormitory room and a bunk, while Zhao gets neither and is
        // created with the UnCheckOut state.
        var wang = await PostAsync<StudentDto>(Url, new StudentCreateDto { FullName = "stl-Wang", PhoneNumber = "13600000011", IsCreateUser = true, DormitoryRoomId = room.Id, BunkId = bunk.Id });
        var zhao = await PostAsync<StudentDto>(Url, new StudentCreateDto { FullName = "stl-Zhao", State = StudentStatus.UnCheckOut });
        await _client.PostAsJsonAsync("api/app/contact-persons", new ContactPersonCreateDto { FullName = "stl-Father", PhoneNumber = "13655500012", StudentId = wang.Id });
        await _client.PostAsJsonAsync("api/app/referrals", new ReferralCreateDto { KeyResult = "stl-ref", StudentId = wang.Id, AppUserId = wang.AppUserId });
        // The tag and its entity link are inserted directly; the link stores Zhao's id as a
        // string, and the tagId filter below uses it.
        var tag = new Tag(Guid.NewGuid(), "Student", "stl-vip");
        // Zhao gets a leave-school record, while Wang's account gets a leave that spans the
        // current time, so it counts as active.
        await InsertAsync(tag, new EntityTag(tag.Id, zhao.Id.ToString()), new LeaveSchool { Number = "stl-out", StudentId = zhao.Id, CheckoutTime = new DateTime(2025, 6, 30) },
            new Leave { Number = "stl-leave", ApplicantId = wang.AppUserId.Value, LeaveState = LeaveStatus.Leaved, BeginTime = DateTime.Now, EndTime = DateTime.Now.AddDays(1) });

        // Sorting by full name puts Wang at index 0 and Zhao at index 1 for the checks below.
        var items = (await GetAsync<PagedResultDto<StudentWithNavigationPropertiesDto>>($"{Url}?filterText=stl-&sorting=Student.FullName")).Items;
        Assert.Equal(["stl-Wang", "stl-Zhao"], items.Select(x => x.Student.FullName));
        // Wang's row carries the room and bunk names and the leave that is current.
        Assert.Equal((10, "stl-301", "stl-301-1", "stl-leave"), (items[0].PointsBalance, items[0].RoomName, items[0].BunkName, items[0].ActiveLeave.Number));
        // The referral's user is Wang's own account, whose name is his phone number.
        Assert.Equal(("stl-Father", "13600000011"), (Assert.Single(items[0].ContactPersons).ContactPerson.FullName, Assert.Single(items[0].Referrals).AppUser.UserName));
        // Zhao shows the leave-school record and no active leave.
        Assert.Equal(("stl-out", null), (items[1].LeaveSchool.Number, items[1].ActiveLeave));
        Assert.Equal("stl-Zhao", Assert.Single((await GetAsync<PagedResultDto<StudentWithNavigationPropertiesDto>>($"{Url}?tagId={tag.Id}")).Items).Student.FullName);
        // A minimum balance of 5 leaves only Wang, whose balance is 10.
        Assert.Equal("stl-Wang", Assert.Single((await GetAsync<PagedResultDto<StudentWithNavigationPropertiesDto>>($"{Url}?filterText=stl-&pointsBalanceMin=5")).Items).Student.FullName);
    }

    [Fact]
    public async Task The_lookups_filter_by_name()
    {
        var schoolGrade = new SchoolGrade(Guid.NewGuid(), "lk8-school-grade", 1, null, null, null);
        // Every lookup source gets one row named "lk8-" plus the lookup's URL segment, so the loop
        // can build both the path and the expected name from one string.
        await InsertAsync(schoolGrade, new IdentityUser(Guid.NewGuid(), "lk8-identity-user", "lk8@school.local"), new Term { Name = "lk8-term", DisplayName = "lk8-term" },
            new Grade { Name = "lk8-grade", DisplayName = "lk8-grade" }, new Class { Name = "lk8-class", DisplayName = "lk8-class", IsActive = true },
            new ContactWay { Name = "lk8-contact-way", DisplayName = "lk8-contact-way" }, new SchoolUnit { Name = "lk8-school-unit" }, new Age(Guid.NewGuid(), "lk8-age", 8),
            new Room { Name = "lk8-room" });
        // Each segment maps to a "{segment}-lookup" endpoint, and the identity-user lookup shows
        // the user name.
        foreach (var lookup in new[] { "identity-user", "term", "grade", "class", "contact-way", "school-unit", "age", "school-grade", "room" })
        {
            Assert.Equal("lk8-" + lookup, Assert.Single((await GetAsync<PagedResultDto<LookupDto<Guid>>>($"{Url}/{lookup}-lookup?filter=lk8-")).Items).DisplayName);
        }

        await _client.DeleteAsync($"api/app/school-grades/{schoolGrade.Id}"); // the school grades test counts them all
    }

    [Fact]
    public async Task Serial_numbers_follow_grade_term_class_and_gender_and_class_membership_is_queried()
    {
        // Term and grade codes are set by direct insert, and the class code comes from the class
        // created below; a serial number is built from these three codes.
        var (term, grade, other) = (new Term { Name = "ser-term", Code = "T1" }, new Grade { Name = "ser-grade", Code = "G24" }, await ClassAsync("ser-other"));
        await InsertAsync(term, grade);
        var cls = await ClassAsync("ser-class", "C3");
        // All students share the same grade, class and gender and differ only in whether they have
        // a term.
        async Task<StudentDto> Create(string name, Guid? termId) => await PostAsync<StudentDto>(Url, new StudentCreateDto { FullName = name, TermId = termId, GradeId = grade.Id, ClassId = cls, Gender = Gender.Female });
        var (a, b, c) = (await Create("ser-A", term.Id), await Create("ser-B", term.Id), await Create("ser-C", null));
        // The serial joins the grade, term and class codes with a suffix that counts up per call,
        // so A ends in 001 and B, issued next, ends in 002.
        Assert.Equal("G24T1C32001", await (await _client.PostAsync($"{Url}/{a.Id}/serial-number", null)).Content.ReadAsStringAsync());
        Assert.Equal("G24T1C32002", await (await _client.PostAsync($"{Url}/{b.Id}/serial-number", null)).Content.ReadAsStringAsync());
        // C has no term, so serial generation is refused with the rule message.
        Assert.Equal("A serial number needs the student's term, grade and class.", await RefusedAsync(await _client.PostAsync($"{Url}/{c.Id}/serial-number", null)));

        // The class passed as ClassId at creation is A's major class.
        Assert.True((await GetAsync<StudentClassDto>($"{Url}/{a.Id}/classes/{cls}")).IsMajor);
        // Membership is true for A's own class and false for a class A never joined.
        Assert.Equal((true, false), (await GetAsync<bool>($"{Url}/{a.Id}/is-in-class/{cls}"), await GetAsync<bool>($"{Url}/{a.Id}/is-in-class/{other}")));
    }

    [Fact]
    public async Task Students_and_their_contact_persons_export_to_excel()
    {
        var sun = await PostAsync<StudentDto>(Url, new StudentCreateDto { FullName = "exp-Sun", Gender = Gender.Female, ClassId = await ClassAsync("exp-class") });
        await _client.PostAsJsonAsync("api/app/contact-persons", new ContactPersonCreateDto { FullName = "exp-Mother", PhoneNumber = "13655500022", StudentId = sun.Id });
        // Joins the named columns of a row with "|" so one assertion can check several cells.
        static string Cells(IDictionary<string, object> row, params string[] columns) => string.Join("|", columns.Select(c => row[c]));
        // Even with skipCount=1, Sun's single row is exported, so the export does not skip it.
        var student = Assert.Single(await ExcelRowsAsync(await GetAsync<FileDto>($"{Url}/as-excel-file?filterText=exp-&skipCount=1")));
        // The one class appears both as the major class and in the list of classes.
        Assert.Equal("exp-Sun|Female|exp-class|exp-class", Cells(student, "Full name", "Gender", "Major class", "Classes"));
        var contact = Assert.Single(await ExcelRowsAsync(await GetAsync<FileDto>($"{Url}/contact-persons-as-excel-file?filterText=exp-&skipCount=1")));
        Assert.Equal("exp-Mother|exp-Sun", Cells(contact, "Full name", "Student name"));
    }

    [Fact]
    public async Task Students_are_imported_from_the_filled_in_sample_excel_file_and_from_a_list()
    {
        // Passing null gives a client with no credentials, so the sample download must rely on the
        // token alone.
        var anonymous = factory.Client(null);
        // The token is issued to the signed-in client, then passed in the query string by the
        // anonymous one.
        var token = (await GetAsync<DownloadTokenResultDto>($"{Url}/download-token")).Token;
        // The sample workbook is read back into the import's own row type, to be edited and
        // uploaded again.
        var rows = new System.IO.MemoryStream(await anonymous.GetByteArrayAsync($"{Url}/import-sample-excel-file?downloadToken={token}")).Query<StudentExcelDto>().ToList();
        Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.GetAsync($"{Url}/import-sample-excel-file?downloadToken=wrong")).StatusCode);
        rows[0].FullName = "imp-Qian";
        // The added row has a 300-character remark; the check at the end shows it stored at 256
        // characters.
        rows.Add(new StudentExcelDto { FullName = "imp-Sun", Gender = Gender.Female, Remark = new string('x', 300) });
        var excel = new System.IO.MemoryStream();
        excel.SaveAs(rows);
        var form = new MultipartFormDataContent { { new ByteArrayContent(excel.ToArray()), "file", "students.xlsx" } };
        // The import counts two rows, the renamed sample row plus the added one.
        Assert.Equal(2, await (await _client.PostAsync($"{Url}/excel-import", form)).Content.ReadFromJsonAsync<int>());
        // The list import takes DTOs directly and returns how many students it created.
        Assert.Equal(2, await PostAsync<int>($"{Url}/import", new[] { new StudentCreateDto { FullName = "imp-Li" }, new StudentCreateDto { FullName = "imp-Zhou" } }));

        var imported = (await GetAsync<PagedResultDto<StudentWithNavigationPropertiesDto>>($"{Url}?filterText=imp-&sorting=Student.FullName")).Items;
        Assert.Equal(["imp-Li", "imp-Qian", "imp-Sun", "imp-Zhou"], imported.Select(x => x.Student.FullName));
        // In name order, index 2 is Sun: her gender survived the Excel round trip and her remark
        // was cut to 256 characters.
        Assert.Equal((Gender.Female, 256), (imported[2].Student.Gender, imported[2].Student.Remark.Length));
    }

    [Fact]
    public async Task Files_are_uploaded_downloaded_by_a_token_and_attached()
    {
        var content = new ByteArrayContent([1, 2, 3]);
        content.Headers.ContentType = new("text/plain");
        // The upload uses the multipart field name "input", and the response describes the stored
        // file, including the id used for download.
        var uploaded = await (await _client.PostAsync($"{Url}/file", new MultipartFormDataContent { { content, "input", "note.txt" } })).Content.ReadFromJsonAsync<AppFileDescriptorDto>();
        var token = (await GetAsync<DownloadTokenResultDto>($"{Url}/download-token")).Token;
        var anonymous = factory.Client(null);
        // Downloading needs the token and the file id but no sign-in, and returns the original
        // name, type and bytes.
        var file = await anonymous.GetAsync($"{Url}/file?downloadToken={token}&fileId={uploaded.Id}");
        Assert.Equal(("note.txt", "text/plain"), (file.Content.Headers.ContentDisposition.FileName, file.Content.Headers.ContentType.MediaType));
        Assert.Equal([1, 2, 3], await file.Content.ReadAsByteArrayAsync());
        Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.GetAsync($"{Url}/file?downloadToken=wrong&fileId={uploaded.Id}")).StatusCode);

        var (report, photo) = (new File { FileName = "report.pdf", MimeType = "application/pdf" }, new File { FileName = "photo.png", MimeType = "image/png" });
        await InsertAsync(report, photo);
        // Creating with a file id attaches the report; the bulk call below adds the photo, and its
        // result lists both.
        var student = await PostAsync<StudentDto>(Url, new StudentCreateDto { FullName = "att-Zhou", FileIds = [report.Id] });
        var attached = await PostAsync<List<AttachmentDto>>($"{Url}/attachments", new AttachmentCreateBulkDto { EntityId = student.Id, FileIds = [photo.Id] });
        Assert.Equal(["photo.png", "report.pdf"], attached.Select(a => a.Name).Order());
    }

    [Fact]
    public async Task Certificates_are_drawn_for_a_student_zipped_for_a_few_and_made_in_the_background_for_many()
    {
        // Certificates are written below the configured images folder, under "certificates" and
        // "host".
        var folder = System.IO.Path.Combine(factory.Services.GetRequiredService<IOptions<AppFolderOptions>>().Value.ImagesFolder, "certificates", "host");
        var ma = await PostAsync<StudentDto>(Url, new StudentCreateDto { FullName = "crt-Ma", SerialNumber = "2024001" });
        // One student yields a single PNG, also saved in a folder named by ZipFileName and then by
        // today's date.
        var png = await PostAsync<FileDto>($"{Url}/certificate", new CreateCertificateInput { StudentId = ma.Id, CertificateType = CertificateType.ProgressAward, ZipFileName = "crt-one" });
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(folder, "crt-one", DateTime.Now.ToString("yyyy-MM-dd"), png.FileName)));

        await PostAsync<StudentDto>(Url, new StudentCreateDto { FullName = "crt-Niu" });
        // With SkipCount 1 the zip still holds two PNGs, one for each "crt-" student.
        var zip = await PostAsync<FileDto>($"{Url}/certificates", new GetStudentCertificatesInput { FilterText = "crt-", CertificateType = CertificateType.Graduation, SkipCount = 1 });
        var bytes = await _client.GetByteArrayAsync($"api/app/temp-files/stream?fileName={zip.FileName}&fileType={zip.FileType}&fileToken={zip.FileToken}");
        Assert.Equal(2, new ZipArchive(new System.IO.MemoryStream(bytes)).Entries.Count(e => e.Name.EndsWith(".png")));

        // Twenty-one students are created so that the certificate request below covers a larger
        // batch.
        await PostAsync<int>($"{Url}/import", Enumerable.Range(1, 21).Select(i => new StudentCreateDto { FullName = $"crb-{i}" }));
        // For this batch the endpoint answers with a .txt file; the zip is written later in the
        // background, in the certificates folder under the same base name.
        var notice = await PostAsync<FileDto>($"{Url}/certificates", new GetStudentCertificatesInput { FilterText = "crb-", CertificateType = CertificateType.Other });
        Assert.EndsWith(".txt", notice.FileName);
        var batchZip = System.IO.Path.Combine(folder, System.IO.Path.ChangeExtension(notice.FileName, ".zip"));
        ZipArchive batch = null;
        // Polls once a second for up to 300 tries. IOException covers a zip not yet present or
        // still locked, and InvalidDataException a zip only partly written.
        for (var waited = 0; batch == null && waited < 300; waited++)
        {
            try
            {
                batch = ZipFile.OpenRead(batchZip);
            }
            catch (Exception e) when (e is System.IO.IOException or System.IO.InvalidDataException)
            {
                await Task.Delay(1000);
            }
        }

        // The finished zip holds one PNG for each of the 21 students.
        Assert.Equal(21, batch.Entries.Count(e => e.Name.EndsWith(".png")));
    }
}
