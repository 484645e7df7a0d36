/*
 * Treats a value as valid when it is null, renders as an empty string, or parses as a double, so
 * blank input passes.
 */
using System.Buffers.Text;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;

namespace EvriLia.Shared.Validations
{
    public class IsEmptyOrDoubleValidator<T> : IValidationRule<T>
    {
        public bool Check(T value)
        {
            if (value == null || string.IsNullOrEmpty(value.ToString()))
                return true;
            else
            {
                //Försök omvandla värdet till en double
                if (double.TryParse(value.ToString(), out double number))
                    return true;
                else
                {
                    //Testa att omvandla till invariant formattering 
                    var format = System.Globalization.CultureInfo.InvariantCulture;
                    // A fallback for text the current culture rejects. With invariant culture and
                    // only a decimal point allowed, "3.5" passes under a comma-decimal culture,
                    // but signs and thousands separators fail here.
                    if (double.TryParse(value.ToString(), System.Globalization.NumberStyles.AllowDecimalPoint, format, out number))
                        return true;
                    else
                        return false;
                }
            }
        }

        public string ValidationMessage { get; set; } = "";
    }
}
