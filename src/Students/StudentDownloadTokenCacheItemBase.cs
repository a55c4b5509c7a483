/*
 * Abstract base whose Token string defaults to null through default!.
 */
namespace Zaltavan.School.Students
{
    public abstract class StudentDownloadTokenCacheItemBase
    {
        public string Token { get; set; } = default!;
    }
}
