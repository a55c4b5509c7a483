// Stand-in for the SenseLink access-control cloud (https://link.bi.sensetime.com) that SenseLinkAppService
// calls: the company, the user list with its filters, moving a user into the blacklist and the group list
// with paging. Every call must carry app_key, timestamp and sign = md5_hex("{timestamp}#{secret}") for the
// configured key and secret, else 401. Answers are {"code","message","data"}; an unknown user or group is a 404.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace SenseLink.Stub;

public static class SenseLinkStub
{
    // The user type the stand-in gives a user moved into the blacklist.
    public const int BlacklistType = 5;

    public static Task Main(string[] args) => Create(args).RunAsync();

    public static WebApplication Create(params string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var store = builder.Configuration.Get<SenseLinkStore>() ?? new SenseLinkStore();
        var app = builder.Build();

        app.Use(async (context, next) =>
        {
            var query = context.Request.Query;
            var sign = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes($"{query["timestamp"]}#{store.AppSecret}")));
            if (query["app_key"] != store.AppKey || query["sign"] != sign)
            {
                await Error(401, "invalid sign").ExecuteAsync(context);
                return;
            }

            await next();
        });

        app.MapGet("/api/v1/company", () => Ok(store.Company));

        app.MapGet("/api/v1/user/list", (int? type, string name, string jobNumber, string icNumber, long? id) =>
        {
            lock (store)
            {
                return Ok(store.Users.Where(u => (type == null || u.Type == type)
                    && (name == null || u.Name.Contains(name, StringComparison.OrdinalIgnoreCase))
                    && (jobNumber == null || u.JobNumber == jobNumber)
                    && (icNumber == null || u.IcNumber == icNumber)
                    && (id == null || u.Id == id)).ToList());
            }
        });

        app.MapPost("/api/v2/black/move/in", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var groupIds = form["groupIds"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToList();
            lock (store)
            {
                var user = store.Users.FirstOrDefault(u => u.Id.ToString() == form["userId"]);
                if (user == null || groupIds.Any(g => store.Groups.All(x => x.Id != g)))
                {
                    return Error(404, user == null ? "user not found" : "group not found");
                }

                user.Type = BlacklistType;
                user.GroupIds = groupIds;
                return Ok(user);
            }
        });

        app.MapGet("/api/v1/group", (int? type, long? deviceId, string groupIds, int page = 1, int size = 10) =>
        {
            var ids = groupIds?.Split(',').Select(long.Parse).ToList();
            lock (store)
            {
                var groups = store.Groups.Where(g => (type == null || g.Type == type)
                    && (deviceId == null || g.DeviceIds.Contains(deviceId.Value))
                    && (ids == null || ids.Contains(g.Id))).ToList();
                var list = groups.Skip((page - 1) * size).Take(size)
                    .Select(g => new { g.Id, g.Name, g.Type, g.DeviceIds, UserCount = store.Users.Count(u => u.GroupIds.Contains(g.Id)) }).ToList();
                return Ok(new { Total = groups.Count, Page = page, Size = size, List = list });
            }
        });

        return app;
    }

    private static IResult Ok(object data) => Results.Json(new { code = 200, message = "OK", data });

    private static IResult Error(int code, string message) => Results.Json(new { code, message }, statusCode: code);
}
