using System;
using System.Linq;
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Xunit;
using Zaltavan.School.Approvals;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class ApprovalsTests(SchoolApiFactory factory)
{
    private async Task<string> RefusedAsync(System.Net.Http.HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
        return await response.Content.ReadAsStringAsync();
    }

    [Fact]
    public async Task Approvers_are_created_filtered_looked_up_updated_and_deleted()
    {
        const string url = "api/app/approvers";
        var client = factory.Client();
        var (ann, bob, subject) = (await FollowsTests.UserAsync(factory, "apv-ann"), await FollowsTests.UserAsync(factory, "apv-bob"), Guid.NewGuid());
        var first = await (await client.PostAsJsonAsync(url, new ApproverCreateDto { ApprovalComment = "apv-fine", ApprovalRecord = "apv-at nine", ApprovalId = subject, ApproverId = ann })).Content.ReadFromJsonAsync<ApproverDto>();
        await client.PostAsJsonAsync(url, new ApproverCreateDto { ApprovalType = ApprovalType.LeaveSchool, ApprovalState = ApprovalStatus.Agreed, ApprovalComment = "apv-agreed", ApprovalId = subject, ApproverId = bob });
        Assert.Contains("The User field is required.", await RefusedAsync(await client.PostAsJsonAsync(url, new ApproverCreateDto { ApprovalId = subject })));

        var agreed = Assert.Single((await client.GetFromJsonAsync<PagedResultDto<ApproverWithNavigationPropertiesDto>>($"{url}?approvalId={subject}&approvalType=1&approvalState=1")).Items);
        Assert.Equal(("apv-agreed", "apv-bob"), (agreed.Approver.ApprovalComment, agreed.AppUser.UserName));
        Assert.Equal(2, (await client.GetFromJsonAsync<PagedResultDto<ApproverWithNavigationPropertiesDto>>($"{url}?filterText=apv-&sorting=Approver.ApprovalComment")).TotalCount);
        Assert.Equal(["apv-ann", "apv-bob"], (await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{url}/app-user-lookup?filter=apv-")).Items.Select(x => x.DisplayName).Order());

        await client.PutAsJsonAsync($"{url}/{first.Id}", new ApproverUpdateDto { ApprovalComment = "apv-fine twice", ApprovalId = subject, ApproverId = ann });
        var nav = await client.GetFromJsonAsync<ApproverWithNavigationPropertiesDto>($"{url}/with-navigation-properties/{first.Id}");
        Assert.Equal(("apv-fine twice", "apv-ann"), (nav.Approver.ApprovalComment, nav.AppUser.UserName));
        await client.DeleteAsync($"{url}/{first.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{url}/{first.Id}")).StatusCode);
    }

    [Fact]
    public async Task Approval_records_show_the_approving_user_and_keep_listing_when_their_approver_is_gone()
    {
        const string url = "api/app/approval-records";
        var client = factory.Client();
        var (user, subject) = (await FollowsTests.UserAsync(factory, "apr-carl"), Guid.NewGuid());
        async Task<ApproverDto> Approver(string comment) => await (await client.PostAsJsonAsync("api/app/approvers", new ApproverCreateDto { ApprovalComment = comment, ApprovalId = subject, ApproverId = user })).Content.ReadFromJsonAsync<ApproverDto>();
        var (kept, gone) = (await Approver("apr-kept"), await Approver("apr-gone"));
        var first = await (await client.PostAsJsonAsync(url, new ApprovalRecordCreateDto { Record = "apr-at ten", Comment = "apr-yes", ApprovalId = subject, ApproverId = kept.Id })).Content.ReadFromJsonAsync<ApprovalRecordDto>();
        await client.PostAsJsonAsync(url, new ApprovalRecordCreateDto { Record = "apr-at noon", Comment = "apr-yes", ApprovalId = subject, ApproverId = gone.Id });
        Assert.Contains("The Approver field is required.", await RefusedAsync(await client.PostAsJsonAsync(url, new ApprovalRecordCreateDto { ApprovalId = subject })));
        await client.DeleteAsync($"api/app/approvers/{gone.Id}");

        var list = await client.GetFromJsonAsync<PagedResultDto<ApprovalRecordWithNavigationPropertiesDto>>($"{url}?approvalId={subject}&comment=apr-yes&sorting=ApprovalRecord.Record desc");
        Assert.Equal(["apr-at ten", "apr-at noon"], list.Items.Select(x => x.ApprovalRecord.Record));
        Assert.Equal(("apr-kept", "apr-carl", null), (list.Items[0].Approver.ApprovalComment, list.Items[0].AppUser.UserName, list.Items[1].AppUser));
        Assert.Equal(kept.Id, Assert.Single((await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{url}/approver-lookup?filter=apr-kept")).Items).Id);

        await client.PutAsJsonAsync($"{url}/{first.Id}", new ApprovalRecordUpdateDto { Record = "apr-at eleven", ApprovalId = subject, ApproverId = kept.Id });
        Assert.Equal("apr-at eleven", (await client.GetFromJsonAsync<ApprovalRecordWithNavigationPropertiesDto>($"{url}/with-navigation-properties/{first.Id}")).ApprovalRecord.Record);
        await client.DeleteAsync($"{url}/{first.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{url}/{first.Id}")).StatusCode);
    }

    [Fact]
    public async Task Leave_changes_are_logged_by_hand_filtered_with_their_leave_updated_and_deleted()
    {
        const string url = "api/app/leave-changes";
        var client = factory.Client();
        var leave = new Leave { Id = Guid.NewGuid(), Number = "lch-0001", BeginTime = DateTime.Now, EndTime = DateTime.Now.AddHours(2) };
        await factory.InScopeAsync(sp => sp.GetRequiredService<IRepository<Leave, Guid>>().InsertAsync(leave));
        var gone = await (await client.PostAsJsonAsync(url, new LeaveChangeCreateDto { LeaveState = LeaveStatus.Leaved, LeaveChangeReason = LeaveChangeReason.Leaved, ChangeTime = DateTime.Now, LeaveId = leave.Id })).Content.ReadFromJsonAsync<LeaveChangeDto>();
        await client.PostAsJsonAsync(url, new LeaveChangeCreateDto { LeaveState = LeaveStatus.Returned, LeaveChangeReason = LeaveChangeReason.Returned, ChangeTime = DateTime.Now.AddHours(1), LeaveId = leave.Id });
        Assert.Contains("The Leave field is required.", await RefusedAsync(await client.PostAsJsonAsync(url, new LeaveChangeCreateDto())));

        var back = Assert.Single((await client.GetFromJsonAsync<PagedResultDto<LeaveChangeWithNavigationPropertiesDto>>($"{url}?leaveId={leave.Id}&leaveState=20&leaveChangeReason=2")).Items);
        Assert.Equal("lch-0001", back.Leave.Number);
        Assert.Equal(2, (await client.GetFromJsonAsync<PagedResultDto<LeaveChangeWithNavigationPropertiesDto>>($"{url}?filterText=lch-0001")).TotalCount);
        Assert.Equal(leave.Id, Assert.Single((await client.GetFromJsonAsync<PagedResultDto<LookupDto<Guid>>>($"{url}/leave-lookup?filter=lch-")).Items).Id);

        await client.PutAsJsonAsync($"{url}/{gone.Id}", new LeaveChangeUpdateDto { LeaveState = LeaveStatus.Overdue, LeaveChangeReason = LeaveChangeReason.Leaved, ChangeTime = gone.ChangeTime, LeaveId = leave.Id });
        Assert.Equal(LeaveStatus.Overdue, (await client.GetFromJsonAsync<LeaveChangeWithNavigationPropertiesDto>($"{url}/with-navigation-properties/{gone.Id}")).LeaveChange.LeaveState);
        await client.DeleteAsync($"{url}/{gone.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{url}/{gone.Id}")).StatusCode);
    }
}
