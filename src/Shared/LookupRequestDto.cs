/*
 * Paging and filter input for lookup queries; page size defaults to 1000.
 */
namespace Zaltavan.School.Shared
{
    public class LookupRequestDto
    {
        public string Filter { get; set; }

        public int SkipCount { get; set; }

        public int MaxResultCount { get; set; } = 1000;
    }
}
