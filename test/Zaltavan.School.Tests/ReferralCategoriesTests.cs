/*
 * Creates three referral categories over HTTP: two active, and one with IsActive left unset. It
 * then checks filtering, sorting combined with paging, an update and a delete.
 */
using System.Linq;
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zaltavan.School.Referrals;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class ReferralCategoriesTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/referral-categories";

    [Fact]
    public async Task Referral_categories_are_created_listed_with_filters_updated_and_deleted()
    {
        var client = factory.Client();
        var friend = await (await client.PostAsJsonAsync(Url, new ReferralCategoryCreateDto { Name = "rc-friend", Code = "RCF", ReferralType = ReferralType.Staff, IsActive = true })).Content.ReadFromJsonAsync<ReferralCategoryDto>();
        await client.PostAsJsonAsync(Url, new ReferralCategoryCreateDto { Name = "rc-staff", Code = "RCS", ReferralType = ReferralType.Agent, IsActive = true });
        await client.PostAsJsonAsync(Url, new ReferralCategoryCreateDto { Name = "rc-old", Code = "RCO", ReferralType = ReferralType.Staff });

        // The rc-old category is not active, so only the other two are counted.
        Assert.Equal(2, (await client.GetFromJsonAsync<PagedResultDto<ReferralCategoryDto>>($"{Url}?filterText=RC&isActive=true")).TotalCount);
        // Sorted by Code descending, the three rows are RCS, RCO and RCF. skipCount=1 drops RCS
        // and leaves RCO, then RCF.
        var page = await client.GetFromJsonAsync<PagedResultDto<ReferralCategoryDto>>($"{Url}?name=rc-&code=RC&sorting=Code desc&skipCount=1");
        Assert.Equal(new[] { "RCO", "RCF" }, page.Items.Select(x => x.Code));

        // The update sets Alias and moves the category from Staff to Agent; the GET confirms both.
        await client.PutAsJsonAsync($"{Url}/{friend.Id}", new ReferralCategoryUpdateDto { Name = "rc-friend", Alias = "pal", Code = "RCF", ReferralType = ReferralType.Agent, IsActive = true });
        var got = await client.GetFromJsonAsync<ReferralCategoryDto>($"{Url}/{friend.Id}");
        Assert.Equal(("pal", ReferralType.Agent), (got.Alias, got.ReferralType));
        await client.DeleteAsync($"{Url}/{friend.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Url}/{friend.Id}")).StatusCode);
    }
}
