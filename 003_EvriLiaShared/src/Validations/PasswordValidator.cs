using System.Text.RegularExpressions;

namespace EvriLia.Shared.Validations
{
    /// <summary>
    /// Class to validate password
    /// </summary>
    public class PasswordValidator<T> : IValidationRule<T>
    {
        /// <summary>
        /// Regex for validate password 
        /// 6-30 characters
        /// Must not consist of only digits or only letters
        /// </summary>
        private const string Pattern = "(?!^[0-9]*$)(?!^[a-zA-Z]*$)^(?=.*).{6,30}$";

        public bool Check(T value)
        {
            if ((value == null))
            {
                return false;
            }

            string password = value as string;
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }

            // The two lookaheads reject inputs made only of digits or only of ASCII letters, and
            // the length must be 6 to 30; e.g. "abc123" passes, "123456" does not.
            Regex RX = new Regex(Pattern, RegexOptions.IgnoreCase);
            return RX.IsMatch(password);
        }

        public string ValidationMessage { get; set; } = "";
    }
}
