/*
 * Pairs an id of any key type with display text for pick lists.
 */
namespace Zaltavan.School.Shared
{
    public class LookupDto<TKey>
    {
        public TKey Id { get; set; }

        public string DisplayName { get; set; }
    }
}
