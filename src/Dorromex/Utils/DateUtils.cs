using System;

namespace Dorromex.Utils
{
    public static class DateUtils
    {
        /// <summary>
        /// Age in whole years on today's date.
        /// </summary>
        public static int GetAge(DateTime dob)
        {
            DateTime today = DateTime.Today;
            int age = today.Year - dob.Year;

            if (dob.Date > today.AddYears(-age))
            {
                age--;
            }

            return age;
        }
    }
}
