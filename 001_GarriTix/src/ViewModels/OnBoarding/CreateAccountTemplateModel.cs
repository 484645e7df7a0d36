/*
 * Backs the account creation step. It holds validatable first name, last name, email, password and
 * cell phone fields, plus an agreement checkbox. Validation rules are attached in the constructor.
 * `ValidateInput` runs them, copies the trimmed values into the `RegisterRequest` passed to the
 * constructor and decides whether the step may continue. The agreement checkbox writes to the
 * request immediately through its setter.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EvriLia.Shared.Validations;
using EvriLia.Shared.ViewModels;
using EvriLia.Shared.Helpers;
using GarriTix.Services.ApiService.Models;
using GarriTix.Services;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Maui.Services;
using Microsoft.Maui.Controls;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;

namespace GarriTix.ViewModels.OnBoarding;

public class CreateAccountTemplateModel : ObservableObject, ITemplateBaseTemplateModel
{
    public int TemplateType { get; set; }
    public string TemplateName { get; set; }

    public CreateAccountTemplateModel(ref RegisterRequest brivanoUser)
    {
        TemplateType = (int)OnboardingTemplateTypeEnum.CreateAccount;
        TemplateName = GetType().Name;
        // Keeps the passed request in a field. All later writes go to this field.
        this.brivanoUser = brivanoUser;

        _firstName = new ValidatableObject<string>();
        _lastName = new ValidatableObject<string>();
        _email = new ValidatableObject<string>();
        _password = new ValidatableObject<string>();
        _cellPhone = new ValidatableObject<string>();

        AddValidations();
    }

    #region Properties

    private readonly RegisterRequest brivanoUser;
    private ValidatableObject<string> _firstName;
    public ValidatableObject<string> FirstName
    {
        get => _firstName;
        set
        {
            // Trims the incoming object's `Value` before storing it. `Email` and `LastName` do the
            // same, while `Password` and `CellPhone` store values as given.
            if (value.Value != null) value.Value = value.Value.Trim();
            SetProperty(ref _firstName, value);
        }
    }

    private ValidatableObject<string> _lastName;
    public ValidatableObject<string> LastName
    {
        get => _lastName;
        set
        {
            if (value.Value != null) value.Value = value.Value.Trim();
            SetProperty(ref _lastName, value);
        }
    }

    private ValidatableObject<string> _email;
    public ValidatableObject<string> Email
    {
        get => _email;
        set
        {
            if (value.Value != null) value.Value = value.Value.Trim();
            SetProperty(ref _email, value);
        }
    }

    private ValidatableObject<string> _password;
    public ValidatableObject<string> Password
    {
        get => _password;
        set => SetProperty(ref _password, value);
    }

    private ValidatableObject<string> _cellPhone;
    public ValidatableObject<string> CellPhone
    {
        get => _cellPhone;
        set => SetProperty(ref _cellPhone, value);
    }

    private int _cellPhoneValidateType;
    public int CellPhoneValidateType
    {
        get => _cellPhoneValidateType;
        set => SetProperty(ref _cellPhoneValidateType, value);
    }

    private bool _agreementChecked;
    public bool AgreementChecked
    {
        get => _agreementChecked;
        set
        {
            SetProperty(ref _agreementChecked, value);
            // Copied at once, so `AgreeToTerms` follows every toggle, independent of
            // `ValidateInput`.
            brivanoUser.AgreeToTerms = value;
        }
    }

    public string CellPhoneTitle => AppResources.Cell_Phone_Optional;

    public string PasswordPlaceHolder => AppResources.Password_Placeholder_Info_Backend_2;

    #endregion

    #region Methods

    private void AddValidations()
    {
        _firstName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.Please_Enter_A_First_Name });
        _lastName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.Please_Enter_A_Last_Name });
        _email.Validations.Add(new EmailValidator<string> { ValidationMessage = AppResources.Please_Enter_A_Valid_Email });
        _password.Validations.Add(new PasswordValidator<string> { ValidationMessage = AppResources.A_Password_Is_Required_Backend_2 });
        // The cell phone gets a non-empty rule even though its title marks it optional.
        // `ValidateInput` runs the rule but leaves its result out of the return value.
        _cellPhone.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.Please_Enter_A_Cell_Phone });
    }

    public bool ValidateInput()
    {
        // Errors from the first four fields are gathered here in field order. The list is not
        // returned or passed on.
        var listErrors = new List<string>();
        var validFirstName = _firstName.Validate();
        if (_firstName.Errors.Count > 0) listErrors.AddRange(_firstName.Errors);
        var validLastName = _lastName.Validate();
        if (_lastName.Errors.Count > 0) listErrors.AddRange(_lastName.Errors);
        var validEmail = Email.Validate();
        if (Email.Errors.Count > 0) listErrors.AddRange(Email.Errors);
        var validPassword = _password.Validate();
        if (_password.Errors.Count > 0) listErrors.AddRange(_password.Errors);
        // Runs only so the field's own error state is refreshed; the result is discarded.
        _cellPhone.Validate();

        // Fields are copied even when validation fails, so the request always holds the latest
        // non-null input. Null values leave the request fields as they were.
        if (_firstName.Value != null) brivanoUser.Firstname = _firstName.Value.Trim();
        if (_lastName.Value != null) brivanoUser.Lastname = _lastName.Value.Trim();
        if (_email.Value != null) brivanoUser.Email = _email.Value.Trim();
        // The password is trimmed on its way into the request, while the `Password` setter stores
        // it untrimmed.
        if (_password.Value != null) brivanoUser.Password = _password.Value.Trim();
        if (_cellPhone.Value != null) brivanoUser.CellPhone = _cellPhone.Value.Trim();

        // All four validated fields must pass and the agreement must be checked. For example,
        // valid fields with the box unchecked return false.
        if (validFirstName && validLastName && validEmail && validPassword && AgreementChecked) return true;
        return false;
    }

    #endregion
}
