/*
 * Checks the bunk endpoints: the creation rules (one bunk per user, a unique number within a room,
 * a required room), a state that follows from whether a user is set, and filtering with the
 * resident's name joined in. It also covers check-in and check-out through the update call, and
 * the room and user lookups. Users are inserted straight into the identity repository so they
 * carry a surname and a given name, and a staff record is linked to one of them for the check-in.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;
using Xunit;
using Zaltavan.School.Bunks;
using Zaltavan.School.Rooms;
using Zaltavan.School.Shared;
using Zaltavan.School.Staffs;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class BunksTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/bunks";

    /// <summary>
    /// Inserts an identity user inside a service scope from the factory, without going through the
    /// API, and returns its id.
    /// </summary>
    private async Task<Guid> UserAsync(string userName, string surname, string name)
    {
        var user = new IdentityUser(Guid.NewGuid(), userName, userName + "@school.local") { Surname = surname, Name = name };
        await factory.InScopeAsync(sp => sp.GetRequiredService<IRepository<IdentityUser, Guid>>().InsertAsync(user));
        return user.Id;
    }

    /// <summary>
    /// Asserts 403 and reads the message from the error object in the JSON body, so callers compare
    /// the whole message exactly.
    /// </summary>
    private static async Task<string> RefusedAsync(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
        return (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("error").GetProperty("message").GetString();
    }

    [Fact]
    public async Task Bunks_take_one_bunk_per_user_check_in_and_out_and_look_up_rooms_and_users()
    {
        var client = factory.Client();
        var li = await UserAsync("bk-li", "Li", "Lei");
        var wu = await UserAsync("bk-wu", "Wu", "Fang");
        var room = await (await client.PostAsJsonAsync("api/app/rooms", new RoomCreateDto { Name = "bk-201" })).Content.ReadFromJsonAsync<RoomDto>();
        var staff = await (await client.PostAsJsonAsync("api/app/staffs", new StaffCreateDto { FullName = "bk-Wu", OnboardDate = new DateTime(2022, 3, 1), AppUserId = wu })).Content.ReadFromJsonAsync<StaffDto>();

        Task<HttpResponseMessage> Create(string number, Guid? userId, Guid roomId) =>
            client.PostAsJsonAsync(Url, new BunkCreateDto { Number = number, Name = "bk-" + number, RoomId = roomId, UserId = userId });
        var first = await (await Create("1", li, room.Id)).Content.ReadFromJsonAsync<BunkDto>();
        // A bunk created with a user starts out occupied, and one created without a user starts
        // out vacant.
        Assert.Equal(BunkStatus.Occupied, first.State);
        // Reusing number 1 in the same room is refused even though this call sets no user.
        Assert.Equal("Bunk 1 (bk-1) already exists in this room.", await RefusedAsync(await Create("1", null, room.Id)));
        Assert.Equal("This user is already assigned a bunk.", await RefusedAsync(await Create("2", li, room.Id)));
        // An empty room id counts as a missing room.
        Assert.Equal("The Room field is required.", await RefusedAsync(await Create("2", null, Guid.Empty)));
        var second = await (await Create("2", null, room.Id)).Content.ReadFromJsonAsync<BunkDto>();
        Assert.Equal(BunkStatus.Vacant, second.State);

        var occupied = Assert.Single((await client.GetFromJsonAsync<PagedResultDto<BunkWithNavigationPropertiesDto>>($"{Url}?roomId={room.Id}&state=1")).Items);
        // ResidentName joins the user's surname and given name with no space between them.
        Assert.Equal(("bk-1", "LiLei", "bk-201"), (occupied.Bunk.Name, occupied.ResidentName, occupied.Room.Name));

        // The one-bunk-per-user rule holds on update as well as on create.
        Assert.Equal("This user is already assigned a bunk.", await RefusedAsync(await client.PutAsJsonAsync($"{Url}/{second.Id}", new BunkUpdateDto { Number = "2", Name = "bk-2", RoomId = room.Id, UserId = li })));
        var checkin = new BunkUpdateDto { Number = "2", Name = "bk-2", RoomId = room.Id, UserId = wu, IsCheckin = true };
        var inside = await (await client.PutAsJsonAsync($"{Url}/{second.Id}", checkin)).Content.ReadFromJsonAsync<BunkDto>();
        // Check-in marks the bunk occupied and fills StaffId from the staff record linked to the
        // user. The check-in time equals that staff member's onboard date.
        Assert.Equal((BunkStatus.Occupied, staff.Id, new DateTime(2022, 3, 1)), (inside.State, inside.StaffId, inside.CheckinTime));
        Assert.Equal("WuFang", (await client.GetFromJsonAsync<BunkWithNavigationPropertiesDto>($"{Url}/with-navigation-properties/{second.Id}")).ResidentName);

        // The number and name sent with a check-out are ignored. The bunk keeps bk-2, its user,
        // staff and check-in time are cleared, and it turns vacant.
        var checkout = new BunkUpdateDto { Number = "9", Name = "bk-9", RoomId = room.Id, UserId = wu, StaffId = staff.Id, State = BunkStatus.Occupied, IsCheckout = true };
        var left = await (await client.PutAsJsonAsync($"{Url}/{second.Id}", checkout)).Content.ReadFromJsonAsync<BunkDto>();
        Assert.Equal((BunkStatus.Vacant, null, null, null, "bk-2"), (left.State, left.UserId, left.StaffId, left.CheckinTime, left.Name));

        Assert.Equal(room.Id, Assert.Single((await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{Url}/room-lookup?filter=bk-201")).Items).Id);
        // "WuFa" does not occur in the user name, so the user lookup must be matching on the
        // joined surname and given name.
        Assert.Equal(wu, Assert.Single((await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{Url}/app-user-lookup?filter=WuFa")).Items).Id);

        await client.DeleteAsync($"{Url}/{first.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Url}/{first.Id}")).StatusCode);
    }
}
