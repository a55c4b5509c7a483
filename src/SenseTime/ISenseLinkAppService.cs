/*
 * Exposes SenseLink calls that return raw JsonDocument results. JsonDocument is disposable, so the
 * caller owns each result and should dispose it.
 */
using System.Text.Json;
using System.Threading.Tasks;
using Volo.Abp.Application.Services;

namespace Zaltavan.School.SenseTime;

public interface ISenseLinkAppService : IApplicationService
{
    Task<JsonDocument> GetCompanyInfoAsync();
    Task<JsonDocument> GetUsersAsync(GetUsersInput input);
    Task<JsonDocument> MoveInBlackAsync(MoveInBlackInput input);
    Task<JsonDocument> GetGroupsAsync(GetGroupsInput input);
}
