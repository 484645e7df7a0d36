/*
 * Lets the user invite a partner by email or by SMS. Two flags, `InviteMail` and `InviteSms`,
 * record the chosen channel, and `InViteTypeSwitchCommand` flips between them. Email and cell
 * phone each get one validator in the constructor. `ValidateInput` validates both fields and
 * succeeds when the field for a chosen channel is valid.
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
using System.Windows.Input;

namespace GarriTix.ViewModels.OnBoarding;

public class InvitePartnerTemplateModel : ObservableObject, ITemplateBaseTemplateModel
{
    public bool InviteDone;
    public int TemplateType { get; set; }
    public string TemplateName { get; set; }

    public InvitePartnerTemplateModel()
    {
        TemplateType = (int)OnboardingTemplateTypeEnum.InvitePartner;
        TemplateName = GetType().Name;
        _email = new ValidatableObject<string>();
        _cellPhone = new ValidatableObject<string>();
        // Email is the starting channel, and the SMS option is shown from the start.
        InviteMail = true;
        ShowSms = true;

        AddValidations();
    }

    public ICommand InViteTypeSwitchCommand => new Command(InViteTypeSwitch);

    /// <summary>
    /// Only turns the other flag on: with mail chosen it sets `InviteSms`, otherwise it sets
    /// `InviteMail`, and the flag that was already on is left as it is.
    /// </summary>
    private void InViteTypeSwitch()
    {
        if (_inviteMail)
        {
            InviteSms = true;
        }
        else
        {
            InviteMail = true;
        }
    }

    #region Properties

    private bool _showSms;
    public bool ShowSms
    {
        get => _showSms;
        set => SetProperty(ref _showSms, value);
    }

    private void AddValidations()
    {
        _email.Validations.Add(new EmailValidator<string> { ValidationMessage = AppResources.Please_Enter_A_Valid_Email });
        _cellPhone.Validations.Add(new CellPhoneValidator<string> { ValidationMessage = AppResources.Please_Enter_A_Cell_Phone });
    }

    private bool _inviteMail;
    public bool InviteMail
    {
        get => _inviteMail;
        set => SetProperty(ref _inviteMail, value);
    }


    private bool _inviteSms;
    public bool InviteSms
    {
        get => _inviteSms;
        set => SetProperty(ref _inviteSms, value);
    }

    private ValidatableObject<string> _email;
    public ValidatableObject<string> Email
    {
        get => _email;
        set => SetProperty(ref _email, value);
    }

    private ValidatableObject<string> _cellPhone;
    public ValidatableObject<string> CellPhone
    {
        get => _cellPhone;
        set => SetProperty(ref _cellPhone, value);
    }

    #endregion

    #region Methods

    public bool ValidateInput()
    {
        // Both fields are validated on every call, so both show their current error state
        // whichever channel is chosen.
        var validEmail = Email.Validate();
        var validCellphone = CellPhone.Validate();

        // For example, a valid email with `InviteMail` on returns true even if the phone is
        // invalid. An invalid email passes only if `InviteSms` is on and the phone is valid.
        if (validEmail && InviteMail) return true;
        if (validCellphone && InviteSms) return true;

        return false;
    }

    #endregion
}
