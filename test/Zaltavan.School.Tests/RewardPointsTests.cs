/*
 * Tests the reward-points ledger. It covers entries added through the HTTP API and through
 * IRewardPointsManager, and the running PointsBalance stored on each entry. It also covers the
 * user balance read by FollowsTests.BalanceAsync, which leaves out entries not yet started or
 * already ended. The second test changes the activation delay setting through IConfiguration for
 * one request and sets it back to 0 afterwards.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zaltavan.School.RewardPoints;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class RewardPointsTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/reward-points-histories";

    /// <summary>
    /// Uses a fresh client for each call and appends the query string to the route as given.
    /// </summary>
    private Task<PagedResultDto<RewardPointsHistoryWithNavigationPropertiesDto>> ListAsync(string query) => factory.Client().GetFromJsonAsync<PagedResultDto<RewardPointsHistoryWithNavigationPropertiesDto>>(Url + query);

    [Fact]
    public async Task Points_are_granted_and_deducted_by_hand_listed_edited_and_deleted()
    {
        var client = factory.Client();
        var user = await FollowsTests.UserAsync(factory, "rph-pupil");
        await client.PostAsJsonAsync(Url, new RewardPointsHistoryCreateDto { AppUserId = user, Points = 20, Message = "rph-essay prize", PointsValidity = 30 });
        await client.PostAsJsonAsync(Url, new RewardPointsHistoryCreateDto { AppUserId = user, Points = -8, Message = "rph-broken window" });
        // The balance is 20 − 8 = 12.
        Assert.Equal(12, await FollowsTests.BalanceAsync(factory, user));

        // An entry with no AppUserId is refused with 403 and a message naming the rule.
        var refused = await client.PostAsJsonAsync(Url, new RewardPointsHistoryCreateDto { Points = 5, Message = "rph-nobody" });
        Assert.Equal(HttpStatusCode.Forbidden, refused.StatusCode);
        Assert.Contains("Reward points must be assigned to a user.", await refused.Content.ReadAsStringAsync());

        // Sorted by Points the deduction comes first, but each PointsBalance is the running total
        // when its entry was added: 20 after the prize, 12 after the deduction.
        var ledger = await ListAsync($"?appUserId={user}&sorting=RewardPointsHistory.Points");
        Assert.Equal([(-8, 12), (20, 20)], ledger.Items.Select(x => (x.RewardPointsHistory.Points, x.RewardPointsHistory.PointsBalance.Value)));
        var prize = ledger.Items[1].RewardPointsHistory;

        // Raising the prize from 20 to 25 moves the balance to 25 − 8 = 17. The stored
        // CreatedOnTime and EndDate are sent back with the new points and message.
        await client.PutAsJsonAsync($"{Url}/{prize.Id}", new RewardPointsHistoryUpdateDto { AppUserId = user, Points = 25, Message = "rph-essay first prize", CreatedOnTime = prize.CreatedOnTime, EndDate = prize.EndDate });
        var nav = await client.GetFromJsonAsync<RewardPointsHistoryWithNavigationPropertiesDto>($"{Url}/with-navigation-properties/{prize.Id}");
        Assert.Equal((25, "rph-essay first prize", "rph-pupil"), (nav.RewardPointsHistory.Points, nav.RewardPointsHistory.Message, nav.AppUser.UserName));
        Assert.Equal(17, await FollowsTests.BalanceAsync(factory, user));
        // Deleting the −8 entry leaves only the 25-point prize in the balance.
        await client.DeleteAsync($"{Url}/{ledger.Items[0].RewardPointsHistory.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Url}/{ledger.Items[0].RewardPointsHistory.Id}")).StatusCode);
        Assert.Equal(25, await FollowsTests.BalanceAsync(factory, user));
    }

    [Fact]
    public async Task The_balance_counts_only_active_points_and_granted_points_wait_for_the_activation_delay()
    {
        var user = await FollowsTests.UserAsync(factory, "rpa-pupil");
        await factory.InScopeAsync(async sp =>
        {
            var manager = sp.GetRequiredService<IRewardPointsManager>();
            await manager.AddRewardPointsHistoryEntryAsync(null, user, 10, "active");
            // The 100 entry is dated an hour ahead and the 1000 entry ended yesterday, so only 10
            // − 3 = 7 counts.
            await manager.AddRewardPointsHistoryEntryAsync(null, user, 100, "not yet active", 0, RewardPointType.Increase, DateTime.Now.AddHours(1));
            await manager.AddRewardPointsHistoryEntryAsync(null, user, 1000, "expired", 0, RewardPointType.Increase, DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1));
            await manager.AddRewardPointsHistoryEntryAsync(null, user, -3, "deducted");
        });
        Assert.Equal(7, await FollowsTests.BalanceAsync(factory, user));

        var settings = factory.Services.GetRequiredService<IConfiguration>();
        // A delay of 2 days moves the new entry's start to today + 2 and its end to today + 2 + 10
        // days of validity = today + 12. The setting goes back to 0 right after, so later creates
        // are not shifted.
        settings["Settings:School.RewardPoints.ActivationDelay"] = "2";
        await factory.Client().PostAsJsonAsync(Url, new RewardPointsHistoryCreateDto { AppUserId = user, Points = 50, Message = "rpa-delayed", PointsValidity = 10 });
        settings["Settings:School.RewardPoints.ActivationDelay"] = "0";

        var delayed = Assert.Single((await ListAsync("?message=rpa-delayed")).Items).RewardPointsHistory;
        // The delayed entry carries no PointsBalance yet.
        Assert.Equal((DateTime.Today.AddDays(2), DateTime.Today.AddDays(12), (int?)null), (delayed.CreatedOnTime.Date, delayed.EndDate.Value.Date, delayed.PointsBalance));
        // The delayed 50 points are not active yet, so the balance stays at 7.
        Assert.Equal(7, await FollowsTests.BalanceAsync(factory, user));
    }
}
