/*
 * Turns year, month and day numbers into strings of Chinese numerals.
 */
using System.Linq;

namespace Zaltavan.School.Shared
{
    public static class DateConvertToChineseHelper
    {
        private const string Digits = "〇一二三四五六七八九";

        /// <summary>
        /// Each decimal digit is looked up in Digits by index; for example, 2024 gives Digits[2],
        /// Digits[0], Digits[2], Digits[4]. A negative year indexes with the minus sign and throws.
        /// </summary>
        public static string NumberToUpper(int year) => string.Concat(year.ToString().Select(c => Digits[c - '0']));

        public static string MonthToUpper(int month) => UpToThirtyNine(month);

        public static string DayToUpper(int day) => UpToThirtyNine(day);

        /// <summary>
        /// For example, 10 gives "十" alone, 15 gives "十" then Digits[5], and 30 gives Digits[3]
        /// then "十". Inputs up to 99 work, but from 100 upward Digits[value / 10] is out of range.
        /// </summary>
        private static string UpToThirtyNine(int value) => value < 10
            ? Digits[value].ToString()
            : (value >= 20 ? Digits[value / 10].ToString() : "") + "十" + (value % 10 == 0 ? "" : Digits[value % 10].ToString());
    }
}
