/*
 * Boots the ABP application: modules register services, the app is built, modules initialize
 * against its services, then authentication and controller routes are added and the host runs.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Zaltavan.School;

var builder = WebApplication.CreateBuilder(args);
var abpApplication = await builder.Services.AddApplicationAsync<SchoolHttpApiHostModule>();
var app = builder.Build();
await abpApplication.InitializeAsync(app.Services);
app.UseAuthentication();
app.MapControllers();
await app.RunAsync();

public partial class Program;
