/*
 * Returns a download token string to the client.
 */
namespace Zaltavan.School.Shared
{
    public class DownloadTokenResultDto
    {
        public string Token { get; set; }
    }
}
