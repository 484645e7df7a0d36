/*
 * Accepts a trimmed string matching the email pattern case-insensitively; null, non-string and
 * empty values fail before the regex runs.
 */
using System.Text.RegularExpressions;

namespace EvriLia.Shared.Validations;

/// <summary>
/// Class to validate email
/// </summary>
public class EmailValidator<T> : IValidationRule<T>
{
    public string Description => $"Please enter a valid email.";
    public bool Check(T value)
    {
        if ((value == null))
        {
            return false;
        }

        string _x = value as string;
        if (string.IsNullOrEmpty(_x))
        {
            return false;
        }

        Regex RX = new Regex(regexPattern, RegexOptions.IgnoreCase);
        return RX.IsMatch(_x.Trim());
    }

    /// <summary>
    /// Regex for email address
    /// </summary>
    private readonly string regexPattern = @"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)@[a-z0-9][\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$";
    public string ValidationMessage { get; set; } = "";
}
