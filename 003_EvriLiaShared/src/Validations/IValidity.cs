/*
 * Marks an object that exposes a settable IsValid flag.
 */
namespace EvriLia.Shared.Validations;

public interface IValidity
{
    bool IsValid { get; set; }
}
