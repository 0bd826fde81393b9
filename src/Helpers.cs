/*
 * Converts separate date parts into a day-month-year string and checks that string's age against
 * 18 using DateUtils.GetAge.
 */
using System;
using Dorromex.Utils;

namespace ZenroLio
{
    public class Helpers
    {
        public static bool IsUnder18(string dobStr)
        {
            return DateUtils.GetAge(DateTime.ParseExact(dobStr, "dd-MM-yyyy", null)) < 18;
        }

        public static bool IsOver18(string dobStr)
        {
            return DateUtils.GetAge(DateTime.ParseExact(dobStr, "dd-MM-yyyy", null)) >= 18;
        }

        /// <summary>
        /// Zero-pads day and month, so 5, 3, "1990" gives "05-03-1990", the dd-MM-yyyy layout that
        /// both age checks parse.
        /// </summary>
        public static string GenerateDOBString(int day, int month, string year)
        {
            var dayStr = day < 10 ? "0" + day.ToString() : day.ToString();
            var monthStr = month < 10 ? "0" + month.ToString() : month.ToString();

            return dayStr + "-" + monthStr + "-" + year;
        }
    }
}
