using System.Linq;
using System.Text.RegularExpressions;

namespace Dorromex.Utils
{
    /// <summary>
    /// Form checks shared by registration, login and the detail forms.
    /// </summary>
    public static class ValidationUtils
    {
        /// <summary>
        /// Something@something.tld, with no spaces.
        /// </summary>
        public static bool ValidEmail(string email)
        {
            return !string.IsNullOrEmpty(email) && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// At least minLength characters; strong also asks for a digit and an upper-case letter.
        /// </summary>
        public static bool ValidPassword(string password, int minLength, bool strong)
        {
            if (string.IsNullOrEmpty(password) || password.Length < minLength)
            {
                return false;
            }

            return !strong || (password.Any(char.IsDigit) && password.Any(char.IsUpper));
        }
    }
}
