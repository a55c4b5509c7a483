/*
 * Hosts the API in memory for the tests, backed by a PostgreSQL database made fresh for each run.
 * xUnit creates a single instance for the "api" collection, and InitializeAsync adds a second
 * user. Client builds HTTP clients that log in with Basic authentication, and InScopeAsync lets
 * tests write to repositories directly. At the end the database is dropped before the host is
 * disposed.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Identity;
using IdentityUser = Volo.Abp.Identity.IdentityUser;
using Volo.Abp.Uow;
using Xunit;
using Zaltavan.School.EntityFrameworkCore;

namespace Zaltavan.School.Tests;

public class SchoolApiFactory : WebApplicationFactory<Program>, IAsyncLifetime
{
    // One database a run, shared by hosts derived with WithWebHostBuilder, dropped at the end.
    private readonly string _database = $"school_test_{Guid.NewGuid():N}";

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("ConnectionStrings:Default", $"Host=localhost;Port=5432;Database={_database};Username=postgres;Password=postgres");
        builder.UseSetting("Abp:Telemetry:IsEnabled", "false");
        // Grants the School.Ages permission to "reader" through configuration; InitializeAsync
        // creates that user.
        builder.UseSetting("PermissionGrants:reader:0", "School.Ages");
    }

    public HttpClient Client(string userName = "admin", string password = "1q2w3E*")
    {
        var client = CreateClient();
        // Passing a null user name gives a client that sends no credentials.
        if (userName != null)
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{userName}:{password}")));
        }

        return client;
    }

    public async Task InScopeAsync(Func<IServiceProvider, Task> action)
    {
        using var scope = Services.CreateScope();
        await action(scope.ServiceProvider);
        // Completing the unit of work commits what the action wrote, so HTTP calls made afterwards
        // see it.
        await scope.ServiceProvider.GetRequiredService<UnitOfWork>().CompleteAsync();
    }

    public async Task InitializeAsync()
    {
        // CheckErrors turns a failed IdentityResult into an exception, so a failed user creation
        // stops the setup.
        await InScopeAsync(async sp => (await sp.GetRequiredService<IdentityUserManager>()
            .CreateAsync(new IdentityUser(Guid.NewGuid(), "reader", "reader@school.local"), "1q2w3E*")).CheckErrors());
    }

    async Task IAsyncLifetime.DisposeAsync()
    {
        using (var scope = Services.CreateScope())
        {
            // The drop runs while Services can still be used, before DisposeAsync below tears the
            // host down.
            await scope.ServiceProvider.GetRequiredService<SchoolDbContext>().Database.EnsureDeletedAsync();
        }

        await DisposeAsync();
    }
}

/// <summary>
/// Classes marked [Collection("api")] share this one factory and, being in one xUnit collection, do
/// not run in parallel with each other.
/// </summary>
[CollectionDefinition("api")]
public class ApiCollection : ICollectionFixture<SchoolApiFactory>
{
}
