/*
 * Covers leaves: applying with approvers, bulk creation, edits and extensions, reporting back, and
 * the reward-point deductions for late returns. Times are hour offsets from DateTime.Now, so a
 * leave's state follows the clock. A start still ahead gives NotLeave, a past start with the end
 * ahead gives Leaved, and an end already past gives Overdue. PupilAsync seeds a user plus a linked
 * student, and the other helpers wrap the HTTP calls the tests repeat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Xunit;
using Zaltavan.School.Approvals;
using Zaltavan.School.RewardPoints;
using Zaltavan.School.Shared;
using Zaltavan.School.Students;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class LeavesTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/leaves";
    private readonly HttpClient _client = factory.Client();

    private async Task<(Guid User, Guid Student)> PupilAsync(string name)
    {
        var user = await FollowsTests.UserAsync(factory, name);
        return (user, await ContactPersonsTests.StudentAsync(factory, name + " student", user));
    }

    /// <summary>
    /// Begin and end are hours relative to now. For example, ApplyAsync(x, -1, 3) makes a leave
    /// that began an hour ago and lasts 4 hours.
    /// </summary>
    private async Task<LeaveDto> ApplyAsync(Guid applicant, double beginHours, double endHours, params Guid[] approvers) =>
        await (await _client.PostAsJsonAsync(Url, new LeaveCreateDto { ApplicantId = applicant, BeginTime = DateTime.Now.AddHours(beginHours), EndTime = DateTime.Now.AddHours(endHours), LeaveType = LeaveType.Sick, Reason = "flu", ApproverUserIds = [.. approvers] })).Content.ReadFromJsonAsync<LeaveDto>();

    /// <summary>
    /// An empty action sends PUT to leaves/{id}, and "extend/" sends POST to leaves/extend/{id}.
    /// Applicant, type and reason are copied from the given leave, so only the times and approvers
    /// change.
    /// </summary>
    private Task<HttpResponseMessage> UpdateAsync(string action, LeaveDto leave, double beginHours, double endHours, params Guid[] approvers) =>
        _client.SendAsync(new HttpRequestMessage(action == "" ? HttpMethod.Put : HttpMethod.Post, $"{Url}/{action}{leave.Id}")
        {
            Content = JsonContent.Create(new LeaveUpdateDto { ApplicantId = leave.ApplicantId, LeaveType = leave.LeaveType, Reason = leave.Reason, BeginTime = DateTime.Now.AddHours(beginHours), EndTime = DateTime.Now.AddHours(endHours), ApproverUserIds = [.. approvers] })
        });

    private async Task<List<ApproverWithNavigationPropertiesDto>> ApproversAsync(Guid leaveId) =>
        [.. (await _client.GetFromJsonAsync<PagedResultDto<ApproverWithNavigationPropertiesDto>>($"api/app/approvers?approvalId={leaveId}&sorting=Approver.ApprovalComment")).Items];

    /// <summary>
    /// Each record becomes "comment:username". A record without AppUser yields the comment followed
    /// by a bare colon.
    /// </summary>
    private async Task<List<string>> RecordsAsync(Guid leaveId) =>
        [.. (await _client.GetFromJsonAsync<PagedResultDto<ApprovalRecordWithNavigationPropertiesDto>>($"api/app/approval-records?approvalId={leaveId}&sorting=ApprovalRecord.Comment")).Items.Select(x => x.ApprovalRecord.Comment + ":" + x.AppUser?.UserName)];

    /// <summary>
    /// Business-rule refusals come back as 403 with the message in the body, and callers search
    /// that text.
    /// </summary>
    private async Task<string> RefusedAsync(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
        return await response.Content.ReadAsStringAsync();
    }

    [Fact]
    public async Task A_leave_is_applied_for_with_approvers_listed_viewed_looked_up_and_deleted()
    {
        var (ann, student) = await PupilAsync("lva-ann");
        var (tom, tim) = (await FollowsTests.UserAsync(factory, "lva-tom"), await FollowsTests.UserAsync(factory, "lva-tim"));
        var leave = await ApplyAsync(ann, -1, 3, tom, tim);
        // Hours -1 to 3 give Duration 4.0. The state is Leaved because the start has passed and
        // the end has not.
        Assert.Equal((LeaveStatus.Leaved, ApprovalStatus.Approver, 4.0), (leave.LeaveState, leave.ApprovalState, Math.Round(leave.Duration, 2)));
        Assert.Matches($"^{DateTime.Now:yyyyMMdd}\\d{{4}}$", leave.Number);

        var approvers = await ApproversAsync(leave.Id);
        Assert.Equal([("lva-tim", "Agreed", ApprovalType.Personal), ("lva-tom", "Agreed", ApprovalType.Personal)], approvers.Select(x => (x.AppUser.UserName, x.Approver.ApprovalComment, x.Approver.ApprovalType)).Order());
        Assert.Equal(["Agreed:lva-tim", "Agreed:lva-tom"], (await RecordsAsync(leave.Id)).Order());
        // The applicant cannot have a second leave that overlaps the first. An end before the
        // begin is refused by a separate rule.
        Assert.Contains("already has a leave in this period", await RefusedAsync(await _client.PostAsJsonAsync(Url, new LeaveCreateDto { ApplicantId = ann, BeginTime = DateTime.Now, EndTime = DateTime.Now.AddHours(1) })));
        Assert.Contains("must be later than its begin time", await RefusedAsync(await _client.PostAsJsonAsync(Url, new LeaveCreateDto { ApplicantId = ann, BeginTime = DateTime.Now, EndTime = DateTime.Now.AddHours(-1) })));

        var listed = Assert.Single((await _client.GetFromJsonAsync<PagedResultDto<LeaveWithNavigationPropertiesDto>>($"{Url}?applicantId={ann}&leaveType=1&leaveState=10&filterText=flu")).Items);
        // ActualDuration stays null until the leave is reported back.
        Assert.Equal((leave.Number, "lva-ann", (double?)null), (listed.Leave.Number, listed.AppUser.UserName, listed.ActualDuration));
        Assert.Equal("lva-ann", (await _client.GetFromJsonAsync<LeaveWithNavigationPropertiesDto>($"{Url}/with-navigation-properties/{leave.Id}")).AppUser.UserName);
        Assert.Equal(leave.Id, (await _client.GetFromJsonAsync<LeaveDto>($"{Url}/student-active-leave/{student}")).Id);
        Assert.Equal(["lva-tim", "lva-tom"], (await _client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{Url}/app-user-lookup?filter=lva-t")).Items.Select(x => x.DisplayName).Order());

        await _client.DeleteAsync($"{Url}/{leave.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"{Url}/{leave.Id}")).StatusCode);
        // After the delete the active-leave route still answers with a DTO, and its Id is
        // Guid.Empty rather than a 404.
        Assert.Equal(Guid.Empty, (await _client.GetFromJsonAsync<LeaveDto>($"{Url}/student-active-leave/{student}")).Id);
    }

    [Fact]
    public async Task Leaves_are_bulk_created_for_several_students_each_with_its_own_approvers()
    {
        var (amy, bea, tutor) = ((await PupilAsync("lvb-amy")).User, (await PupilAsync("lvb-bea")).User, await FollowsTests.UserAsync(factory, "lvb-tutor"));
        var count = await (await _client.PostAsJsonAsync($"{Url}/bulk-create", new LeaveBulkCreateDto { ApplicantIds = [amy, bea], BeginTime = DateTime.Now.AddDays(1), EndTime = DateTime.Now.AddDays(2), Reason = "lvb-trip", ApproverUserIds = [tutor] })).Content.ReadFromJsonAsync<int>();
        Assert.Equal(2, count);

        var leaves = (await _client.GetFromJsonAsync<PagedResultDto<LeaveWithNavigationPropertiesDto>>($"{Url}?reason=lvb-trip&sorting=Leave.Number")).Items;
        Assert.Equal([("lvb-amy", LeaveStatus.NotLeave), ("lvb-bea", LeaveStatus.NotLeave)], leaves.Select(x => (x.AppUser.UserName, x.Leave.LeaveState)));
        // Leave numbers are consecutive in creation order: sorted by Number, the second is the
        // first plus one.
        Assert.Equal(long.Parse(leaves[0].Leave.Number) + 1, long.Parse(leaves[1].Leave.Number));
        foreach (var leave in leaves)
        {
            Assert.Equal("lvb-tutor", Assert.Single(await ApproversAsync(leave.Leave.Id)).AppUser.UserName);
            Assert.Equal(["Agreed:lvb-tutor"], await RecordsAsync(leave.Leave.Id));
        }

        var cal = (await PupilAsync("lvb-cal")).User;
        // day takes 3, 5, 7, 9 and 11, giving five one-day windows that never overlap for the same
        // pupil. With three applicants that makes 15 leaves, all with distinct numbers, and
        // maxResultCount=20 keeps them on one page.
        for (var day = 3; day < 13; day += 2)
        {
            await _client.PostAsJsonAsync($"{Url}/bulk-create", new LeaveBulkCreateDto { ApplicantIds = [amy, bea, cal], BeginTime = DateTime.Now.AddDays(day), EndTime = DateTime.Now.AddDays(day + 1), Reason = "lvb-again" });
        }
        var numbers = (await _client.GetFromJsonAsync<PagedResultDto<LeaveWithNavigationPropertiesDto>>($"{Url}?reason=lvb-again&maxResultCount=20")).Items.Select(x => x.Leave.Number);
        Assert.Equal(15, numbers.Distinct().Count());
    }

    [Fact]
    public async Task Edits_set_the_state_by_the_clock_and_sync_approvers_and_extensions_only_move_the_end_later()
    {
        var (cat, _) = await PupilAsync("lve-cat");
        var (tom, tim) = (await FollowsTests.UserAsync(factory, "lve-tom"), await FollowsTests.UserAsync(factory, "lve-tim"));
        var leave = await ApplyAsync(cat, 1, 3, tom);
        Assert.Equal(LeaveStatus.NotLeave, leave.LeaveState);

        // Moving the window to -2..1 makes the leave Leaved with 3 hours. The approver list is
        // replaced, so tim is now the only approver.
        leave = await (await UpdateAsync("", leave, -2, 1, tim)).Content.ReadFromJsonAsync<LeaveDto>();
        Assert.Equal((LeaveStatus.Leaved, 3.0), (leave.LeaveState, Math.Round(leave.Duration, 2)));
        Assert.Equal("lve-tim", Assert.Single(await ApproversAsync(leave.Id)).AppUser.UserName);
        // Both ends in the past give Overdue. The change history below lists one entry per state,
        // in time order.
        leave = await (await UpdateAsync("", leave, -5, -1)).Content.ReadFromJsonAsync<LeaveDto>();
        Assert.Equal(LeaveStatus.Overdue, leave.LeaveState);
        var changes = await _client.GetFromJsonAsync<PagedResultDto<LeaveChangeWithNavigationPropertiesDto>>($"api/app/leave-changes?leaveId={leave.Id}&sorting=LeaveChange.ChangeTime");
        Assert.Equal([LeaveStatus.NotLeave, LeaveStatus.Leaved, LeaveStatus.Overdue], changes.Items.Select(x => x.LeaveChange.LeaveState));

        // An extension may only move the end later. The requested end of -2 is earlier than the
        // current -1, so it is refused.
        Assert.Contains("must end later than it does now", await RefusedAsync(await UpdateAsync("extend/", leave, -5, -2, tim)));
        // The extension keeps the begin at -5 and takes the new end at +2, so Duration is 7.0 and
        // the state is Leaved again.
        var extended = await (await UpdateAsync("extend/", leave, 0, 2, tim, tom)).Content.ReadFromJsonAsync<LeaveDto>();
        Assert.Equal((LeaveStatus.Leaved, 7.0), (extended.LeaveState, Math.Round(extended.Duration, 2)));
        Assert.Equal(["Agreed:", "Agreed:lve-tim", "Extended leave agreed:lve-tim", "Extended leave agreed:lve-tom"], (await RecordsAsync(leave.Id)).Order());
        Assert.Equal(["Agreed", "Extended leave agreed"], (await ApproversAsync(leave.Id)).Select(x => x.Approver.ApprovalComment));
    }

    [Fact]
    public async Task Reporting_back_closes_the_leave_puts_the_student_on_campus_and_deducts_points_for_lateness()
    {
        var (dan, student) = await PupilAsync("lvr-dan");
        // The leave ended 3.5 hours ago and is reported back now, so it is 3.5 h late.
        var leave = await ApplyAsync(dan, -10, -3.5);
        (await _client.PostAsync($"{Url}/report-back-after-leave/{leave.Id}", null)).EnsureSuccessStatusCode();

        var closed = Assert.Single((await _client.GetFromJsonAsync<PagedResultDto<LeaveWithNavigationPropertiesDto>>($"{Url}?applicantId={dan}")).Items);
        // ActualDuration runs from the begin ten hours ago to the report-back, so it is 10.0 after
        // rounding.
        Assert.Equal((LeaveStatus.Returned, 10.0), (closed.Leave.LeaveState, Math.Round(closed.ActualDuration.Value, 1)));
        await factory.InScopeAsync(async sp => Assert.Equal(StudentStatus.OnCampus, (await sp.GetRequiredService<IRepository<Student, Guid>>().GetAsync(student)).State));
        var ledger = await _client.GetFromJsonAsync<PagedResultDto<RewardPointsHistoryWithNavigationPropertiesDto>>($"api/app/reward-points-histories?appUserId={dan}&sorting=RewardPointsHistory.Points");
        // The expected numbers fit two points per counted late hour: 3.50 h counts as 3 hours for
        // 6 points. Being more than 2 h late deducts 5 more, giving a balance of -11.
        Assert.Equal([$"Leave {leave.Number} returned 3.50 h late: 6 points deducted", $"Leave {leave.Number} returned more than 2 h late: 5 more points deducted"], ledger.Items.Select(x => x.RewardPointsHistory.Message));
        Assert.Equal(-11, await FollowsTests.BalanceAsync(factory, dan));

        // Editing a returned leave keeps it Returned with its ClosedTime, even with an end in the
        // future, and the student still has no active leave.
        var edited = await (await UpdateAsync("", leave, -10, 5)).Content.ReadFromJsonAsync<LeaveDto>();
        Assert.Equal((LeaveStatus.Returned, closed.Leave.ClosedTime), (edited.LeaveState, edited.ClosedTime));
        Assert.Equal(Guid.Empty, (await _client.GetFromJsonAsync<LeaveDto>($"{Url}/student-active-leave/{student}")).Id);
    }

    [Fact]
    public async Task Late_hours_round_up_when_set_to_and_returns_in_time_cost_nothing()
    {
        var (eve, fay) = ((await PupilAsync("lvl-eve")).User, (await PupilAsync("lvl-fay")).User);
        var (late, inTime) = (await ApplyAsync(eve, -6, -1.5), await ApplyAsync(fay, -1, 1));
        var settings = factory.Services.GetRequiredService<IConfiguration>();
        // The setting is changed on IConfiguration while the host runs, so the points rules must
        // read it at call time. With "1", eve's 1.5 h lateness rounds up to 2 hours, costing 4
        // points. It is set back to "0" before fay's report; her leave ends an hour from now, so
        // returning costs nothing.
        settings["Settings:School.RewardPoints.Leave.OverdueLeaveOneHourDefinition"] = "1";
        await _client.PostAsync($"{Url}/report-back-after-leave/{late.Id}", null);
        settings["Settings:School.RewardPoints.Leave.OverdueLeaveOneHourDefinition"] = "0";
        await _client.PostAsync($"{Url}/report-back-after-leave/{inTime.Id}", null);

        Assert.Equal((-4, 0), (await FollowsTests.BalanceAsync(factory, eve), await FollowsTests.BalanceAsync(factory, fay)));
    }
}
