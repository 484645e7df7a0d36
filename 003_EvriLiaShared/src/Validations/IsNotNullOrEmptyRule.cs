/*
 * Passes only non-null strings that hold a non-whitespace character; any non-string value fails
 * because the cast yields null.
 */
namespace EvriLia.Shared.Validations
{
    public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
    {
        public bool Check(T? value)
        {
            if (value == null)
            {
                return false;
            }

            return !string.IsNullOrWhiteSpace(value as string);
        }

        public string ValidationMessage { get; set; } = "";
    }
}
