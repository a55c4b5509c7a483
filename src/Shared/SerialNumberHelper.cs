/*
 * Computes the next serial number under a prefix. It loads every stored number that starts with
 * that prefix and returns one past the highest sequence found.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Zaltavan.Core;

namespace Zaltavan.School.Shared
{
    public static class SerialNumberHelper
    {
        // {prefix}{4-digit sequence}: one past the highest number already taken under the prefix.
        public static async Task<string> GetNextAsync(IQueryable<string> numbers, string prefix)
        {
            var taken = await numbers.Where(x => x.StartsWith(prefix)).ToListAsync();
            // Suffixes that fail to parse count as 0, and DefaultIfEmpty gives 0 when nothing
            // matches, so the first number ends in 1. For example, S0007 and S0012 under S give
            // 12.
            var last = taken.Select(x => int.TryParse(x.Substring(prefix.Length), out var sequence) ? sequence : 0).DefaultIfEmpty().Max();
            return prefix + CommonHelper.FillZero(last + 1, 4);
        }
    }
}
