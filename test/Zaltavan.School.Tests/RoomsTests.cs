/*
 * Exercises the rooms API end to end over HTTP. A building and a user are set up first, then two
 * rooms are created, one with bunks and one without. The list and detail endpoints are queried,
 * bunks are generated and assigned, and the Excel export is downloaded and read back with
 * ClosedXML. Each step relies on the state left by the earlier ones, so the order of the calls
 * matters. Names carry an "rm-" prefix so filters stay clear of rows that other tests in the
 * shared database create.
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
using Volo.Abp.Identity;
using Xunit;
using Zaltavan.School.Buildings;
using Zaltavan.School.Bunks;
using Zaltavan.School.Rooms;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class RoomsTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/rooms";

    [Fact]
    public async Task Rooms_get_their_bunks_are_listed_with_residents_and_export_to_excel()
    {
        var client = factory.Client();
        var user = new IdentityUser(Guid.NewGuid(), "rm-zhang", "rm-zhang@school.local") { Surname = "Zhang", Name = "San" };
        // The user is inserted straight through the repository inside a completed scope, so the
        // later API calls find it in the database when a bunk is assigned to it.
        await factory.InScopeAsync(sp => sp.GetRequiredService<IRepository<IdentityUser, Guid>>().InsertAsync(user));
        var building = await (await client.PostAsJsonAsync("api/app/buildings", new BuildingCreateDto { Name = "rm-north" })).Content.ReadFromJsonAsync<BuildingDto>();
        Assert.Equal(building.Id, Assert.Single((await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{Url}/building-lookup?filter=rm-north")).Items).Id);

        async Task<RoomDto> Room(string name, int capacity, bool batch) => await (await client.PostAsJsonAsync(Url, new RoomCreateDto
            { Name = name, Floor = 2, Capacity = capacity, UsageType = RoomUsageType.骨灰存放, BuildingId = building.Id, IsBatchCreateBunks = batch })).Content.ReadFromJsonAsync<RoomDto>();
        // IsBatchCreateBunks set to true makes this room start with one bunk per place of
        // capacity, three here, while the small room starts with none.
        var big = await Room("rm-101", 3, true);
        var small = await Room("rm-102", 2, false);

        // Both rooms share the usage type, so capacityMin=3 is what leaves only rm-101.
        var item = Assert.Single((await client.GetFromJsonAsync<PagedResultDto<RoomWithNavigationPropertiesDto>>($"{Url}?filterText=rm-&capacityMin=3&usageType=1")).Items);
        Assert.Equal(("rm-101", "rm-north", 3), (item.Room.Name, item.Building.Name, item.Bunks.Count));
        Assert.Empty((await client.GetFromJsonAsync<RoomWithNavigationPropertiesDto>($"{Url}/with-navigation-properties/{small.Id}")).Bunks);

        // RecreateBunksInBulk makes the update generate bunks for rm-102, named from the room name
        // and a 1-based number, as the next assertion shows.
        await client.PutAsJsonAsync($"{Url}/{small.Id}", new RoomUpdateDto { Name = "rm-102", Capacity = 2, UsageType = RoomUsageType.骨灰存放, BuildingId = building.Id, RecreateBunksInBulk = true });
        var bunks = (await client.GetFromJsonAsync<RoomWithNavigationPropertiesDto>($"{Url}/with-navigation-properties/{small.Id}")).Bunks;
        Assert.Equal(["rm-102-1", "rm-102-2"], bunks.Select(x => x.Bunk.Name));
        var bunk = bunks[1].Bunk;
        await client.PutAsJsonAsync($"api/app/bunks/{bunk.Id}", new BunkUpdateDto { Number = bunk.Number, Name = bunk.Name, RoomId = small.Id, UserId = user.Id });

        var rooms = await client.GetFromJsonAsync<PagedResultDto<RoomWithNavigationPropertiesDto>>($"{Url}?buildingId={building.Id}&sorting=Room.Name desc");
        // Sorted by name descending, rm-102 comes first; its second bunk shows the resident as
        // surname followed by name, with no space between.
        Assert.Equal((2, "rm-102", "ZhangSan"), (rooms.TotalCount, rooms.Items[0].Room.Name, rooms.Items[0].Bunks[1].ResidentName));

        // skipCount=1 is passed, yet the sheet below still holds both rooms, so the export does
        // not apply that paging.
        var file = await client.GetFromJsonAsync<FileDto>($"{Url}/to-excel?buildingId={building.Id}&skipCount=1");
        var download = await client.GetAsync($"api/app/temp-files/stream?fileName={file.FileName}&fileType={file.FileType}&fileToken={file.FileToken}");
        using var workbook = new XLWorkbook(new MemoryStream(await download.Content.ReadAsByteArrayAsync()));
        var sheet = workbook.Worksheet("Room bunks");
        // The header row starts with "Room" and then carries the bunk names of rm-101 across
        // columns 2 to 4.
        Assert.Equal(["Room", "rm-101-1", "rm-101-2", "rm-101-3"], sheet.Row(1).Cells(1, 4).Select(c => c.GetString()));
        // Rows follow ascending room name, and each resident lands in the column of its bunk's
        // position: rm-102's second bunk fills column 3.
        Assert.Equal(["rm-101", "rm-102", "ZhangSan"], new[] { sheet.Cell(2, 1), sheet.Cell(3, 1), sheet.Cell(3, 3) }.Select(c => c.GetString()));

        await factory.InScopeAsync(sp => sp.GetRequiredService<IRepository<IdentityUser, Guid>>().DeleteAsync(user.Id));
        rooms = await client.GetFromJsonAsync<PagedResultDto<RoomWithNavigationPropertiesDto>>($"{Url}?buildingId={building.Id}&sorting=Room.Name desc");
        // Once the user is deleted, the resident name reads as an empty string rather than null.
        Assert.Equal("", rooms.Items[0].Bunks[1].ResidentName);
        Assert.Equal(3, (await client.GetFromJsonAsync<RoomDto>($"{Url}/{big.Id}")).Capacity);
        await client.DeleteAsync($"{Url}/{big.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Url}/{big.Id}")).StatusCode);
    }
}
