/*
 * A single validation rule: Check tests a value, and the rule carries a settable message.
 */
namespace EvriLia.Shared.Validations;

/// <summary>
/// Because T is contravariant, a rule for object can be used where a rule for string is expected.
/// </summary>
public interface IValidationRule<in T>
{
    string ValidationMessage { get; set; }
    bool Check(T value);
}
