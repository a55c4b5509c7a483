/*
 * Exercises the staff HTTP API end to end against the shared test host. Each test gets a client
 * from the factory and seeds identity users and file records straight into their repositories
 * inside a service scope. It then drives the create, list, lookup, update, delete and attachment
 * endpoints and checks the JSON that comes back. Name prefixes such as "stf-", "lku-", "lkj-" and
 * "att-" keep each test's rows apart, so filter queries only match rows made by the same test.
 * Later steps in each test use ids and concurrency stamps returned by earlier ones, so the steps
 * must stay in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;
using Xunit;
using Zaltavan.School.Attachments;
using Zaltavan.School.Shared;
using Zaltavan.School.Staffs;
using File = EasyAbp.FileManagement.Files.File;

namespace Zaltavan.School.Tests;

/// <summary>
/// Puts the class in the xUnit "api" collection, so its tests do not run in parallel with other
/// classes in that collection.
/// </summary>
[Collection("api")]
public class StaffsTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/staffs";

    private async Task<Guid> UserAsync(string userName, string name)
    {
        var user = new IdentityUser(Guid.NewGuid(), userName, userName + "@school.local") { Name = name };
        await factory.InScopeAsync(sp => sp.GetRequiredService<IRepository<IdentityUser, Guid>>().InsertAsync(user));
        return user.Id;
    }

    /// <summary>
    /// Stores only a name and a PDF MIME type with no content; the attachment assertions later read
    /// exactly these two values back.
    /// </summary>
    private async Task<Guid> FileAsync(string fileName)
    {
        var file = new File { FileName = fileName, MimeType = "application/pdf" };
        await factory.InScopeAsync(sp => sp.GetRequiredService<IRepository<File, Guid>>().InsertAsync(file));
        return file.Id;
    }

    [Fact]
    public async Task Staff_are_created_listed_with_filters_and_their_user_and_job_updated_and_deleted()
    {
        var client = factory.Client();
        var user = await UserAsync("stf-lee", "Lee");
        var job = await (await client.PostAsJsonAsync("api/app/jobs", new JobCreateDto { Name = "stf-teacher" })).Content.ReadFromJsonAsync<JobDto>();
        // Lee gets both an account and a job while Wang gets neither, so the job filter below can
        // only match Lee.
        var lee = await (await client.PostAsJsonAsync(Url, new StaffCreateDto { FullName = "stf-Lee Wei", PhoneNumber = "13900000001", OnboardDate = new DateTime(2020, 9, 1), AppUserId = user, JobId = job.Id })).Content.ReadFromJsonAsync<StaffDto>();
        await client.PostAsJsonAsync(Url, new StaffCreateDto { FullName = "stf-Wang Fang", PhoneNumber = "13900000002", OnboardDate = new DateTime(2023, 2, 1) });

        // With descending onboard-date sorting and one item per page, Wang's later onboard date
        // puts her alone on the page, while TotalCount still counts both "stf-" staff.
        var page = await client.GetFromJsonAsync<PagedResultDto<StaffWithNavigationPropertiesDto>>($"{Url}?filterText=stf-&sorting=Staff.OnboardDate desc&maxResultCount=1");
        Assert.Equal((2, "stf-Wang Fang"), (page.TotalCount, Assert.Single(page.Items).Staff.FullName));
        // The job id and the onboard-date upper bound both exclude Wang, who has no job and a
        // later onboard date, leaving only Lee with his user and job navigation data.
        var found = Assert.Single((await client.GetFromJsonAsync<PagedResultDto<StaffWithNavigationPropertiesDto>>($"{Url}?jobId={job.Id}&onboardDateMax=2021-01-01")).Items);
        Assert.Equal(("stf-lee", "stf-teacher"), (found.AppUser.UserName, found.Job.Name));

        // AppUserId is left unset here, and the read-back after the PUT shows the user link
        // cleared while the job stays; the stamp is the one returned at creation.
        var edit = new StaffUpdateDto { FullName = "stf-Lee Wei", IsQuit = true, DepartureDate = new DateTime(2024, 7, 1), JobId = job.Id, ConcurrencyStamp = lee.ConcurrencyStamp };
        await client.PutAsJsonAsync($"{Url}/{lee.Id}", edit);
        var nav = await client.GetFromJsonAsync<StaffWithNavigationPropertiesDto>($"{Url}/with-navigation-properties/{lee.Id}");
        Assert.Equal((true, (Guid?)null, "stf-teacher"), (nav.Staff.IsQuit, nav.Staff.AppUserId, nav.Job.Name));
        // The first PUT changed the stored stamp, so replaying the same edit with the old stamp is
        // rejected with 409.
        Assert.Equal(HttpStatusCode.Conflict, (await client.PutAsJsonAsync($"{Url}/{lee.Id}", edit)).StatusCode);

        await client.DeleteAsync($"{Url}/{lee.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Url}/{lee.Id}")).StatusCode);
    }

    [Fact]
    public async Task The_user_and_job_lookups_filter_by_name_and_page()
    {
        var client = factory.Client();
        await UserAsync("lku-one", "lku-Ming");
        await UserAsync("lku-two", "lku-Hong");
        await client.PostAsJsonAsync("api/app/jobs", new JobCreateDto { Name = "lkj-cook" });
        await client.PostAsJsonAsync("api/app/jobs", new JobCreateDto { Name = "lkj-driver" });

        // Paging to one item still reports TotalCount 2. Which user comes first is not fixed, so
        // the check accepts either one, and the user lookup displays the user name rather than the
        // Name field.
        var users = await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{Url}/identity-user-lookup?filter=lku-&maxResultCount=1");
        Assert.Equal((2, 1), (users.TotalCount, users.Items.Count));
        Assert.Contains(Assert.Single(users.Items).DisplayName, new[] { "lku-one", "lku-two" });
        var jobs = await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{Url}/job-lookup?filter=lkj-");
        // Ordering before comparing keeps the assertion independent of the order the lookup
        // returns.
        Assert.Equal(["lkj-cook", "lkj-driver"], jobs.Items.Select(j => j.DisplayName).Order());
    }

    [Fact]
    public async Task Uploaded_files_are_attached_on_create_update_and_on_their_own()
    {
        var client = factory.Client();
        var contract = await FileAsync("contract.pdf");
        var diploma = await FileAsync("diploma.pdf");
        // Creating with a file id attaches the contract, and the update below attaches the diploma
        // in the same way.
        var staff = await (await client.PostAsJsonAsync(Url, new StaffCreateDto { FullName = "att-Zhao", FileIds = [contract] })).Content.ReadFromJsonAsync<StaffDto>();
        await client.PutAsJsonAsync($"{Url}/{staff.Id}", new StaffUpdateDto { FullName = "att-Zhao", FileIds = [diploma], ConcurrencyStamp = staff.ConcurrencyStamp });

        // The bulk call returns every attachment of the staff, not just the new ones: contract
        // twice (once from create, once here), diploma, and photo; only the two added here carry
        // the "papers" group, numbered 1 and 2.
        var all = await (await client.PostAsJsonAsync($"{Url}/attachments", new AttachmentCreateBulkDto { EntityId = staff.Id, EntityType = "Staff", Group = "papers", FileIds = [await FileAsync("photo.pdf"), contract] })).Content.ReadFromJsonAsync<List<AttachmentDto>>();
        Assert.Equal(["contract.pdf", "contract.pdf", "diploma.pdf", "photo.pdf"], all.Select(a => a.Name).Order());
        Assert.All(all, a => Assert.Equal(("Staff", "application/pdf"), (a.EntityType, a.MimeType)));
        Assert.Equal([1, 2], all.Where(a => a.Group == "papers").Select(a => a.DisplayOrder).Order());

        // An id with no stored file makes the bulk attach fail with 404 even though EntityType and
        // Group are left unset.
        var missing = new AttachmentCreateBulkDto { EntityId = staff.Id, FileIds = [Guid.NewGuid()] };
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsJsonAsync($"{Url}/attachments", missing)).StatusCode);
    }
}
