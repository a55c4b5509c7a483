/*
 * Tests follow-up records, the four lookup lists used when editing them, and the comments attached
 * to them. It mixes HTTP calls with direct service access through factory.InScopeAsync. Other test
 * classes call UserAsync and BalanceAsync to seed identity users and read reward-point balances.
 * The main test checks that a follow-up carrying points becomes reward-point history for the
 * student's linked user, and that listing joins status, way, student and creator.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;
using Xunit;
using Zaltavan.School.Comments;
using Zaltavan.School.Follows;
using Zaltavan.School.RewardPoints;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class FollowsTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/follows";

    /// <summary>
    /// Inserts the identity user straight into the repository instead of going through an API, and
    /// returns the new Id so callers can link students or approvers to it. The user name also
    /// serves as Name and as the start of the email.
    /// </summary>
    internal static async Task<Guid> UserAsync(SchoolApiFactory factory, string userName)
    {
        var user = new IdentityUser(Guid.NewGuid(), userName, userName + "@school.local") { Name = userName };
        await factory.InScopeAsync(sp => sp.GetRequiredService<IRepository<IdentityUser, Guid>>().InsertAsync(user));
        return user.Id;
    }

    internal static async Task<int> BalanceAsync(SchoolApiFactory factory, Guid userId)
    {
        var balance = 0;
        // InScopeAsync takes a delegate, so the balance is written into a captured local and
        // returned once the scoped call has finished.
        await factory.InScopeAsync(async sp => balance = await sp.GetRequiredService<IRewardPointsManager>().GetRewardPointsBalanceAsync(userId));
        return balance;
    }

    [Fact]
    public async Task Follow_ups_are_recorded_with_points_listed_edited_and_deleted()
    {
        var client = factory.Client();
        var user = await UserAsync(factory, "fol-pupil");
        var student = await ContactPersonsTests.StudentAsync(factory, "fol-Chen Jie", user);
        var status = await (await client.PostAsJsonAsync("api/app/follow-statuses", new FollowStatusCreateDto { Name = "fol-praised" })).Content.ReadFromJsonAsync<FollowStatusDto>();
        var way = await (await client.PostAsJsonAsync("api/app/follow-up-ways", new FollowUpWayCreateDto { Name = "fol-phone" })).Content.ReadFromJsonAsync<FollowUpWayDto>();

        // Points count only when IsAddOrReduceRewardPoints is true. The +5 and -2 are booked, but
        // the third record's 9 points are ignored because its flag is unset, so the balance below
        // is 5 - 2 = 3.
        var good = await (await client.PostAsJsonAsync(Url, new FollowCreateDto { Record = "fol-helped a classmate", StudentId = student, FollowStatusId = status.Id, FollowUpWayId = way.Id, IsAddOrReduceRewardPoints = true, Points = 5 })).Content.ReadFromJsonAsync<FollowDto>();
        await client.PostAsJsonAsync(Url, new FollowCreateDto { Record = "fol-late for class", StudentId = student, IsAddOrReduceRewardPoints = true, Points = -2 });
        await client.PostAsJsonAsync(Url, new FollowCreateDto { Record = "fol-no points asked", StudentId = student, Points = 9 });
        // good.AppUserId is expected to be the user linked to the student, which is the account
        // the points are booked to.
        Assert.Equal((user, 3), (good.AppUserId.Value, await BalanceAsync(factory, user)));
        var ledger = await client.GetFromJsonAsync<PagedResultDto<RewardPointsHistoryWithNavigationPropertiesDto>>($"api/app/reward-points-histories?appUserId={user}&sorting=RewardPointsHistory.Points desc");
        // Sorting by Points descending puts the +5 entry first. The -2 entry has no status, so the
        // status shows as empty parentheses and the amount as "2 points deducted".
        Assert.Equal(["Follow-up (fol-praised): fol-helped a classmate. 5 points added", "Follow-up (): fol-late for class. 2 points deducted"], ledger.Items.Select(x => x.RewardPointsHistory.Message));

        var list = await client.GetFromJsonAsync<PagedResultDto<FollowWithNavigationPropertiesDto>>($"{Url}?studentId={student}&sorting=Follow.Record");
        var first = list.Items.First();
        // "fol-helped" sorts before "fol-late" and "fol-no", so the first item is the record that
        // carries both status and way. Its creator is expected to be admin, the user behind
        // factory.Client().
        Assert.Equal((3L, "fol-helped a classmate", "fol-praised", "fol-phone", "fol-Chen Jie", "admin"), (list.TotalCount, first.Follow.Record, first.FollowStatus.Name, first.FollowUpWay.Name, first.Student.FullName, first.Creator.UserName));

        // FollowUpWayId is not sent, and the read-back expects it to be null. So an update
        // replaces fields rather than merging them.
        await client.PutAsJsonAsync($"{Url}/{good.Id}", new FollowUpdateDto { Record = "fol-helped twice", FollowStatusId = status.Id, NextFollowUpTime = new DateTime(2030, 1, 1) });
        var nav = await client.GetFromJsonAsync<FollowWithNavigationPropertiesDto>($"{Url}/with-navigation-properties/{good.Id}");
        Assert.Equal(("fol-helped twice", new DateTime(2030, 1, 1), (Guid?)null), (nav.Follow.Record, nav.Follow.NextFollowUpTime.Value, nav.Follow.FollowUpWayId));
        await client.DeleteAsync($"{Url}/{good.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Url}/{good.Id}")).StatusCode);
    }

    [Fact]
    public async Task The_four_follow_up_lookups_filter_by_name()
    {
        var client = factory.Client();
        // Seeds two of each lookup source under the "flk-" prefix, so each lookup below must
        // return exactly those two names.
        foreach (var n in new[] { "a", "b" })
        {
            await client.PostAsJsonAsync("api/app/follow-statuses", new FollowStatusCreateDto { Name = "flk-s" + n });
            await client.PostAsJsonAsync("api/app/follow-up-ways", new FollowUpWayCreateDto { Name = "flk-w" + n });
            await ContactPersonsTests.StudentAsync(factory, "flk-p" + n);
            await UserAsync(factory, "flk-u" + n);
        }

        // Sorts the names on the client so the check does not depend on the order the lookup
        // returns.
        async Task<string[]> Names(string lookup) => (await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{Url}/{lookup}-lookup?filter=flk-")).Items.Select(x => x.DisplayName).Order().ToArray();
        Assert.Equal(["flk-sa", "flk-sb"], await Names("follow-status"));
        Assert.Equal(["flk-wa", "flk-wb"], await Names("follow-up-way"));
        Assert.Equal(["flk-pa", "flk-pb"], await Names("student"));
        Assert.Equal(["flk-ua", "flk-ub"], await Names("app-user"));
    }

    [Fact]
    public async Task Comments_on_follow_ups_are_created_filtered_updated_and_deleted()
    {
        var client = factory.Client();
        var follow = await (await client.PostAsJsonAsync(Url, new FollowCreateDto { Record = "cmt-talked with parents" })).Content.ReadFromJsonAsync<FollowDto>();
        // The comment service has its own follow lookup keyed by Guid?, and it matches the follow
        // by its Record text.
        var lookup = await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid?>>>($"api/app/comments/follow-lookup?filter=cmt-talked");
        Assert.Equal((follow.Id, "cmt-talked with parents"), (Assert.Single(lookup.Items).Id.Value, lookup.Items[0].DisplayName));

        const string comments = "api/app/comments";
        var first = await (await client.PostAsJsonAsync(comments, new CommentCreateDto { Title = "cmt-note", Content = "Parents agreed", FollowId = follow.Id })).Content.ReadFromJsonAsync<CommentDto>();
        await client.PostAsJsonAsync(comments, new CommentCreateDto { Title = "cmt-reply", Content = "Check again next week", FollowId = follow.Id, ParentId = first.Id });
        // Filtering on both followId and parentId leaves only the reply, and its navigation DTO
        // carries the parent follow's Record.
        var reply = Assert.Single((await client.GetFromJsonAsync<PagedResultDto<CommentWithNavigationPropertiesDto>>($"{comments}?followId={follow.Id}&parentId={first.Id}")).Items);
        Assert.Equal(("cmt-reply", "cmt-talked with parents"), (reply.Comment.Title, reply.Follow.Record));

        await client.PutAsJsonAsync($"{comments}/{first.Id}", new CommentUpdateDto { Title = "cmt-note", Content = "Parents agreed twice", FollowId = follow.Id });
        Assert.Equal("Parents agreed twice", (await client.GetFromJsonAsync<CommentWithNavigationPropertiesDto>($"{comments}/with-navigation-properties/{first.Id}")).Comment.Content);
        await client.DeleteAsync($"{comments}/{first.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{comments}/{first.Id}")).StatusCode);
    }
}
