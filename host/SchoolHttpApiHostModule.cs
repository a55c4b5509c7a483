/*
 * Configures and starts the HTTP API host's ABP module. Registration sets Npgsql's timestamp mode
 * and wires the PostgreSQL DbContext, the default HttpClient, a file-system blob container and
 * folder options. Initialization then creates the database if it is absent and adds the configured
 * admin user if no user has that name.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Volo.Abp;
using Volo.Abp.AspNetCore.Mvc;
using Volo.Abp.BlobStoring;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;
using Volo.Abp.Modularity;
using Volo.Abp.Uow;
using Zaltavan.School.EntityFrameworkCore;
using Zaltavan.School.Storage;

namespace Zaltavan.School;

[DependsOn(typeof(SchoolApplicationModule), typeof(AbpAspNetCoreMvcModule))]
public class SchoolHttpApiHostModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // The switch is set before the DbContext is registered, so it is in place before Npgsql is
        // first used.
        AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        var configuration = context.Services.GetConfiguration();
        context.Services.AddAbpDbContext<SchoolDbContext>(options => options.UseNpgsql(configuration.GetConnectionString("Default")));
        context.Services.AddCmsKitTagRepositories<SchoolDbContext>();
        // An empty name is the default client name, so a nameless
        // IHttpClientFactory.CreateClient() call gets this setup; the base address is read when
        // each client is created, stays null if the setting is missing or empty, and a value that
        // is not an absolute URI makes new Uri throw.
        context.Services.AddHttpClient(string.Empty).ConfigureHttpClient((sp, client) =>
        {
            var senseLinkUri = sp.GetRequiredService<IConfiguration>()["SenseLink:BaseAddress"];
            client.BaseAddress = string.IsNullOrEmpty(senseLinkUri) ? null : new Uri(senseLinkUri);
        });
        // Open generic registration: any IBlobContainer<T> resolves to a new
        // FileSystemBlobContainer<T> on each resolution.
        context.Services.AddTransient(typeof(IBlobContainer<>), typeof(FileSystemBlobContainer<>));
        context.Services.AddOptions<AppFolderOptions>().Bind(configuration.GetSection("AppFolder")).PostConfigure<IHostEnvironment>((options, environment) =>
        {
            // Relative folders become absolute against the content root, so a root of /srv/app and
            // an ImagesFolder of images give /srv/app/images; an absolute configured path is kept
            // as is by Path.Combine.
            options.ImagesFolder = Path.Combine(environment.ContentRootPath, options.ImagesFolder);
            options.FontsFolder = Path.Combine(environment.ContentRootPath, options.FontsFolder);
        });
    }

    public override async Task OnApplicationInitializationAsync(ApplicationInitializationContext context)
    {
        using var scope = context.ServiceProvider.CreateScope();
        // Creates the database and schema only when the database does not exist; no migrations are
        // applied, and an existing schema is left unchanged.
        await scope.ServiceProvider.GetRequiredService<SchoolDbContext>().Database.EnsureCreatedAsync();

        var configuration = scope.ServiceProvider.GetRequiredService<IConfiguration>();
        var userName = configuration["Admin:UserName"];
        var users = await scope.ServiceProvider.GetRequiredService<IRepository<Volo.Abp.Identity.IdentityUser, Guid>>().GetQueryableAsync();
        // The admin is created only when no user has exactly the configured name, so restarts add
        // no duplicates; CheckErrors throws if the Identity result reports failures such as a
        // rejected password.
        if (!await users.AnyAsync(u => u.UserName == userName))
        {
            var admin = new Volo.Abp.Identity.IdentityUser(Guid.NewGuid(), userName, configuration["Admin:Email"]);
            (await scope.ServiceProvider.GetRequiredService<IdentityUserManager>().CreateAsync(admin, configuration["Admin:Password"])).CheckErrors();
        }

        await scope.ServiceProvider.GetRequiredService<UnitOfWork>().CompleteAsync();
    }
}
