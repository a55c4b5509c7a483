/*
 * Calls the four SenseLink operations of ISenseLinkAppService against a local SenseLinkStub
 * server. The stub is seeded from command-line settings with two users in group 1 and two groups
 * on device 70. The host is derived from the shared factory with the stub's address set as
 * SenseLink:BaseAddress, and answers are read as JSON documents. Moving a user into the blacklist
 * changes the stub's state, so the queries after it depend on that call having run first.
 */
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using SenseLink.Stub;
using Xunit;
using Zaltavan.School.SenseTime;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class SenseLinkTests(SchoolApiFactory factory)
{
    [Fact]
    public async Task The_four_calls_return_the_stand_ins_answers_and_null_when_it_refuses()
    {
        // Port 0 lets the operating system pick a free port; stub.Urls then holds the address
        // actually bound.
        await using var stub = SenseLinkStub.Create("--urls=http://127.0.0.1:0",
            "--AppKey=YOUR_SENSELINK_APP_KEY", "--AppSecret=YOUR_SENSELINK_APP_SECRET", "--Company:Name=North Campus",
            "--Users:0:Id=11", "--Users:0:Name=Ann Lee", "--Users:0:Type=1", "--Users:0:JobNumber=J11", "--Users:0:GroupIds:0=1",
            "--Users:1:Id=12", "--Users:1:Name=Bob Chen", "--Users:1:Type=1", "--Users:1:JobNumber=J12", "--Users:1:GroupIds:0=1",
            "--Groups:0:Id=1", "--Groups:0:Name=Staff", "--Groups:0:Type=1", "--Groups:0:DeviceIds:0=70",
            "--Groups:1:Id=2", "--Groups:1:Name=Black", "--Groups:1:Type=5", "--Groups:1:DeviceIds:0=70");
        await stub.StartAsync();
        // The derived host points SenseLink at the stub's single address.
        await using var host = factory.WithWebHostBuilder(b => b.UseSetting("SenseLink:BaseAddress", stub.Urls.Single()));
        using var scope = host.Services.CreateScope();
        var senseLink = scope.ServiceProvider.GetRequiredService<ISenseLinkAppService>();
        // Each reply wraps its payload in a "data" property, which this helper unwraps.
        static JsonElement Data(JsonDocument document) => document.RootElement.GetProperty("data");
        static string Ids(JsonElement list) => string.Join(",", list.EnumerateArray().Select(e => e.GetProperty("id").GetInt64()));

        Assert.Equal("North Campus", Data(await senseLink.GetCompanyInfoAsync()).GetProperty("name").GetString());

        Assert.Equal("11,12", Ids(Data(await senseLink.GetUsersAsync(new GetUsersInput { Type = 1 }))));
        // The lower-case "bob" still finds "Bob Chen", so the name filter ignores case here.
        Assert.Equal("12", Ids(Data(await senseLink.GetUsersAsync(new GetUsersInput { Name = "bob", JobNumber = "J12" }))));
        // User 11 is type 1 and not blacklisted, so the list is empty and Ids returns "".
        Assert.Equal("", Ids(Data(await senseLink.GetUsersAsync(new GetUsersInput { Id = 11, Type = SenseLinkStub.BlacklistType }))));

        var moved = Data(await senseLink.MoveInBlackAsync(new MoveInBlackInput { UserId = 12, GroupIds = [2] }));
        Assert.Equal((12, SenseLinkStub.BlacklistType), (moved.GetProperty("id").GetInt64(), moved.GetProperty("type").GetInt32()));
        Assert.Equal("12", Ids(Data(await senseLink.GetUsersAsync(new GetUsersInput { Type = SenseLinkStub.BlacklistType }))));
        // An unknown user id makes the call return null instead of throwing.
        Assert.Null(await senseLink.MoveInBlackAsync(new MoveInBlackInput { UserId = 99, GroupIds = [2] }));

        var black = Data(await senseLink.GetGroupsAsync(new GetGroupsInput { Type = 5, DeviceId = 70 }));
        Assert.Equal(1, black.GetProperty("total").GetInt32());
        // Group 2 had no users until user 12 was moved in, so this count of 1 relies on the move
        // above.
        Assert.Equal(1, black.GetProperty("list")[0].GetProperty("userCount").GetInt32());
        var second = Data(await senseLink.GetGroupsAsync(new GetGroupsInput { GroupIds = [1, 2], SkipCount = 1, MaxResultCount = 1 }));
        // With a page size of 1, skipping one row lands on page 2, which holds group 2.
        Assert.Equal((2, 2), (second.GetProperty("total").GetInt32(), second.GetProperty("page").GetInt32()));
        Assert.Equal("2", Ids(second.GetProperty("list")));
    }
}
