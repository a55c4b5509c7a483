/*
 * Calls a remote HTTP API for company, user, group and blacklist operations, signing every request
 * the same way. Each public method takes the current UTC time as a millisecond Unix timestamp,
 * hashes it with the app secret in GetSign, puts sign, app_key and timestamp in the query string,
 * and then appends its own parameters. Reads are GET requests, while MoveInBlackAsync posts a
 * multipart form. Each method returns the parsed JSON body on a success status and null otherwise,
 * so callers must check for null.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Volo.Abp;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Net.Http.Headers;

namespace Zaltavan.School.SenseTime;
/// <summary>
/// Disabled for ABP's automatic API controllers, like the other services here.
/// </summary>
[RemoteService(IsEnabled = false)]
public class SenseLinkAppService : SchoolAppService, ISenseLinkAppService
{
    /// <summary>
    /// One injected client serves all requests; the constructor makes sure it has a base address
    /// for the relative paths.
    /// </summary>
    private readonly HttpClient _httpClient;

    private const string SenseLinkUri = "https://link.bi.sensetime.com";
    /// <summary>
    /// Sent as plain text in every query string as app_key.
    /// </summary>
    private const string SenseLinkAppKey = "YOUR_SENSELINK_APP_KEY";
    /// <summary>
    /// Never sent itself: GetSign hashes it with the timestamp, and only that hash travels as sign.
    /// </summary>
    private const string SenseLinkAppSecret = "YOUR_SENSELINK_APP_SECRET";
    public SenseLinkAppService(
        HttpClient httpClient)
    {
        _httpClient = httpClient;
        // The request paths below are relative, so they resolve against this base address.
        // An address configured for the client (SenseLink:BaseAddress) wins; the constant stays the default.
        _httpClient.BaseAddress ??= new Uri(SenseLinkUri);
    }



    public async Task<JsonDocument> GetCompanyInfoAsync()
    {
        // Milliseconds since the Unix epoch; the one value feeds both the sign and the timestamp
        // parameter, so the two always match.
        var ts = DateTimeToUnixTimestamp(DateTime.UtcNow); // or your specific timestamp
        var sign = GetSign(ts, SenseLinkAppSecret);

        using HttpResponseMessage response = await _httpClient.GetAsync($"/api/v1/company?sign={sign}&app_key={SenseLinkAppKey}&timestamp={ts}");

        // A non-success status such as 401 or 500 yields null instead of an exception, and the
        // body is discarded.
        if (response.IsSuccessStatusCode)
        {
            return await response.Content.ReadFromJsonAsync<JsonDocument>();
        }

        return null;
    }

    public async Task<JsonDocument> GetUsersAsync(GetUsersInput input)
    {
        var ts = DateTimeToUnixTimestamp(DateTime.UtcNow); // or your specific timestamp
        var sign = GetSign(ts, SenseLinkAppSecret);
        // Signed base query; each filter below is appended only when set, so an input with nothing
        // set asks for the unfiltered list.
        var uri = $"/api/v1/user/list?sign={sign}&app_key={SenseLinkAppKey}&timestamp={ts}";
        if (input.Type != null)
        {
            uri += $"&type={input.Type}";
        }
        // String filters are escaped so that spaces or ampersands cannot break the query, e.g.
        // "A&B" becomes A%26B.
        if (!string.IsNullOrEmpty(input.Name))
        {
            uri += $"&name=" + Uri.EscapeDataString(input.Name);
        }
        if (!string.IsNullOrEmpty(input.JobNumber))
        {
            uri += $"&jobNumber=" + Uri.EscapeDataString(input.JobNumber);
        }
        if (!string.IsNullOrEmpty(input.ICNumber))
        {
            uri += $"&icNumber=" + Uri.EscapeDataString(input.ICNumber);
        }
        if (input.Id != null)
        {
            uri += $"&id={input.Id}";
        }

        using HttpResponseMessage response = await _httpClient.GetAsync(uri);

        if (response.IsSuccessStatusCode)
        {
            return await response.Content.ReadFromJsonAsync<JsonDocument>();
        }

        return null;
    }

    /// <summary>
    /// Posts a multipart form instead of a query of filters; the signature still travels in the
    /// query string.
    /// </summary>
    public async Task<JsonDocument> MoveInBlackAsync(MoveInBlackInput input)
    {
        var ts = DateTimeToUnixTimestamp(DateTime.UtcNow); 
        var sign = GetSign(ts, SenseLinkAppSecret);
        var uri = $"/api/v2/black/move/in?sign={sign}&app_key={SenseLinkAppKey}&timestamp={ts}";

        // 构建请求内容
        var groupIds = input.GroupIds.Count > 0  ? input.GroupIds : null;
        // The group ids become one comma-separated form value, e.g. 3 and 7 give "3,7", and no ids
        // give an empty field.
        var groupIdsString = groupIds != null && groupIds.Count > 0 ? string.Join(",", groupIds) : string.Empty;

        // 将对象序列化为JSON字符串
        string jsonData = JsonSerializer.Serialize(input);
        var jsonContent = new StringContent(jsonData,Encoding.UTF8,"application/json");
        var formData = new MultipartFormDataContent();
        // The remote call receives only these two form fields.
        formData.Add(new StringContent(input.UserId.ToString()), "userId");
        formData.Add(new StringContent(groupIdsString), "groupIds");
        var jsonContentStr = await jsonContent.ReadAsStringAsync();
        Logger.LogInformation("logging the value:" + jsonData + jsonContentStr);
        using HttpResponseMessage response = await _httpClient.PostAsync(uri, formData);

        if (response.IsSuccessStatusCode)
        {
            return  await response.Content.ReadFromJsonAsync<JsonDocument>();
        }
        return null;
    }

    public async Task<JsonDocument> GetGroupsAsync(GetGroupsInput input)
    {
        var ts = DateTimeToUnixTimestamp(DateTime.UtcNow); // or your specific timestamp
        var sign = GetSign(ts, SenseLinkAppSecret);

        var uri = $"/api/v1/group?sign={sign}&app_key={SenseLinkAppKey}&timestamp={ts}";
        if (input.Type != null) {
            uri += $"&type={input.Type}";
        }
        if (input.DeviceId != null)
        {
            uri += $"&deviceId={input.DeviceId}";
        }

        // Group ids are joined into one parameter, e.g. groupIds=3,7; a null or empty list leaves
        // the parameter out.
        if ((input.GroupIds != null) && (input.GroupIds.Count > 0))
        {
            uri += $"&groupIds={string.Join(",", input.GroupIds)}";
        }
        //默认为1，当skipCount不小于maxResultCount时输出page为skipCount除以maxResultCount加1
        var page = 1;
        // Converts the skip/take paging into a page number. Skip 20 with size 20 gives page 2,
        // skip 40 gives page 3. Any skip below the size stays on page 1.
        if (input.SkipCount >= input.MaxResultCount) {
            // Integer division drops a partial page: skip 30 with size 20 gives page 2, which
            // starts at item 20, not 30. With MaxResultCount 0 the condition always holds and this
            // throws DivideByZeroException.
            page = input.SkipCount / input.MaxResultCount + 1;
        }
        uri += $"&page={page}&&size={input.MaxResultCount}";

        using HttpResponseMessage response = await _httpClient.GetAsync(uri);

        if (response.IsSuccessStatusCode)
        {
            return await response.Content.ReadFromJsonAsync<JsonDocument>();
        }

        return null;
    }

    #region 用到的一些方法

    /// <summary>
    /// 时间戳转本地时间，可自定义允许时间戳为0（默认为不允许0）
    /// </summary>
    /// <param name="unix">时间戳</param>
    /// <param name="allowZero">是否允许为0</param>
    /// <returns></returns>
    /// <exception cref="ArgumentException">时间戳如果为0的话，是1970-01-01 08:00:00转换的，这是不正常的。</exception>
    private DateTime TimestampToLocalTime(long unix, bool allowZero = false)
    {
        // 是否允许为0（默认为不允许0）
        if (!allowZero && unix <= 0L) throw new ArgumentException("时间戳值为 0 。", nameof(unix));
        // Reads the value as seconds, whereas DateTimeToUnixTimestamp produces milliseconds.
        var dto = DateTimeOffset.FromUnixTimeSeconds(unix);
        // Converts to the machine's local time zone; the returned DateTime has Kind Unspecified.
        return dto.ToLocalTime().DateTime;
    }

    /// <summary>
    /// 时间戳转本地时间（时间戳可为0）。
    /// </summary>
    /// <param name="unix">时间戳。</param>
    /// <returns></returns>
    private DateTime TimestampToLocalTime(long unix)
    {
        // Same conversion without the zero check, so 0 gives the epoch shifted to local time.
        var dto = DateTimeOffset.FromUnixTimeSeconds(unix);
        return dto.ToLocalTime().DateTime;
    }

    /// <summary>
    /// DateTime时间格式转换为Unix时间戳格式
    /// </summary>
    /// <param name="dt"></param>
    /// <returns></returns>
    private long DateTimeToUnixTimestamp(DateTime dt)
    {
        // A Utc-kind input, as every caller here passes, gets offset zero; a Local or Unspecified
        // one uses the machine's offset, which still yields the same instant for local times.
        var dtOffset = new DateTimeOffset(dt);
        // Millisecond count, e.g. one second after the epoch gives 1000.
        return dtOffset.ToUnixTimeMilliseconds(); //返回毫秒级时间戳
    }

    /// <summary>
    /// Because the timestamp is part of the hashed text, requests made in different milliseconds
    /// carry different signs.
    /// </summary>
    private string GetSign(long timestamp, string appSecret)
    {
        string raw = timestamp.ToString() + "#" + appSecret;
        using (MD5 md5 = MD5.Create())
        {
            byte[] hashBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(raw));
            StringBuilder sb = new StringBuilder();
            // Each of the 16 hash bytes becomes two lowercase hex digits, e.g. 0x0A gives "0a",
            // for 32 characters in all.
            for (int i = 0; i < hashBytes.Length; i++)
            {
                sb.Append(hashBytes[i].ToString("x2"));
            }
            return sb.ToString();
        }
    }

    #endregion 用到的一些方法
}
