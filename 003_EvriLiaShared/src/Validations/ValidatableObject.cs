using CommunityToolkit.Mvvm.ComponentModel;

namespace EvriLia.Shared.Validations;

public class ValidatableObject<T> : ObservableObject, IValidity
{
    /// <summary>
    /// List with errors texts from validation
    /// </summary>
    private List<string> errors;

    /// <summary>
    /// Value that must be valid to user input
    /// </summary>
    private T valueObject;

    /// <summary>
    /// Bool to indicate if value is valid or not to user input
    /// </summary>
    private bool isValid = true;

    public ValidatableObject()
    {
        isValid = true;
        errors = new();
        Validations = new();
    }

    /// <summary>
    /// List with validationrules who must validate against Valuestring
    /// </summary>
    public List<IValidationRule<T>> Validations { get; }

    /// <summary>
    /// Lista med felmeddelanden som uppstod vid valideringen
    /// </summary>
    public List<string> Errors
    {
        get => errors;
        set
        {
            errors = value;
            SetProperty(ref errors, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Sträng som ska vara giltig mot valideringsreglerna
    /// </summary>
    public T Value
    {
        get => valueObject;
        set
        {
            valueObject = value;
            SetProperty(ref valueObject, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Boolean som indikerar om strängen klarar valideringsreglerna eller ej
    /// </summary>
    public bool IsValid
    {
        get => isValid;
        set
        {
            isValid = value;
            SetProperty(ref isValid, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Validera valuestring mot valideringsreglerna i ValidationRules och returnera boolean som indikerar om 
    /// strängen var giltig eller ej
    /// </summary>
    /// <returns>True - Valideringen klarades, False - Något fel i valideringen</returns>
    public bool Validate()
    {
        Errors.Clear();
        // Every rule is checked, so Errors collects one message per failing rule rather than
        // stopping at the first.
        IEnumerable<string> errorsEnu = Validations.Where(v => !v.Check(Value)).Select(v => v.ValidationMessage);
        Errors = errorsEnu.ToList();
        // IsValid is true exactly when no rule failed, and an object with no rules is always
        // valid.
        IsValid = !Errors.Any();
        return IsValid;
    }
}
