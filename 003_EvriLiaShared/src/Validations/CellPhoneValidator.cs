/*
 * Accepts a string that, once trimmed, matches one of four forms: 0046, +46 or 46 followed by nine
 * digits, or 0 followed by a non-zero digit and eight more digits.
 */
using System.Text.RegularExpressions;

namespace EvriLia.Shared.Validations;

/// <summary>
/// Class to validate cellphone number
/// </summary>
public class CellPhoneValidator<T> : IValidationRule<T>
{
    /// <summary>
    /// Regex for cellphone number 
    /// </summary>
    private const string Pattern = @"^((0046)(\d{9})|(\+46)(\d{9})|(46)(\d{9})|(0)([123456789][0-9]{8}))$";
    public string Description => $"Please enter a valid phone number.";
    public bool Check(T value)
    {
        if ((value == null))
        {
            return false;
        }

        // Non-string values become null here and fail like empty input.
        string _x = value as string;
        if (string.IsNullOrEmpty(_x))
        {
            return false;
        }

        Regex RX = new Regex(Pattern, RegexOptions.IgnoreCase);
        return RX.IsMatch(_x.Trim());
    }

    public string ValidationMessage { get; set; } = "";
}
