/*
 * Holds the expected child date and who carries the baby for the pregnancy step, along with the
 * shared `CompleteRegisterRequest`. The date starts one day ahead, and every change to it re-runs
 * `ValidateInput`, which checks a fixed window around now. Two mutually toggled flags record the
 * carrier. The help command navigates to the due date calculator.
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

public class PregnancyTemplateModel : ObservableObject, ITemplateBaseTemplateModel
{
    public CompleteRegisterRequest CompleteRegisterRequest;
    public int TemplateType { get; set; }
    public string TemplateName { get; set; }

    public PregnancyTemplateModel(ref CompleteRegisterRequest completeRegisterRequest)
    {
        TemplateType = (int)OnboardingTemplateTypeEnum.Pregnancy;
        TemplateName = GetType().Name;
        CompleteRegisterRequest = completeRegisterRequest;
        // Defaults to this time tomorrow, marked as `Unspecified` kind so it is not tied to local
        // time.
        _childDate = DateTime.Now.AddDays(1);
        _childDate = DateTime.SpecifyKind(_childDate, DateTimeKind.Unspecified);
        ICarryTheBaby = true;
        ShowCarryOptions = true;
    }

    public ICommand HelpCalculateDueDateCommand => new Command(async () => await HelpCalculateDueDate());
    public ICommand CarrySwitchCommand => new Command(CarrySwitch);

    /// <summary>
    /// Only turns the other flag on: if `ICarryTheBaby` is set it sets `PartnerCarryTheBaby`,
    /// otherwise it sets `ICarryTheBaby`.
    /// </summary>
    private void CarrySwitch()
    {
        if (_iCarryTheBaby)
        {
            PartnerCarryTheBaby = true;
        }
        else
        {
            ICarryTheBaby = true;
        }
    }

    #region Properties

    private bool _showCarryOptions;
    public bool ShowCarryOptions
    {
        get => _showCarryOptions;
        set => SetProperty(ref _showCarryOptions, value);
    }

    private DateTime _childDate;
    public DateTime ChildDate
    {
        get => _childDate;
        set
        {
            SetProperty(ref _childDate, value);
            // The result is discarded here; the step reads it by calling `ValidateInput` itself.
            ValidateInput();
        }
    }


    private bool _iCarryTheBaby;
    public bool ICarryTheBaby
    {
        get => _iCarryTheBaby;
        set => SetProperty(ref _iCarryTheBaby, value);
    }

    private bool _partnerCarryTheBaby;
    public bool PartnerCarryTheBaby
    {
        get => _partnerCarryTheBaby;
        set => SetProperty(ref _partnerCarryTheBaby, value);
    }

    #endregion

    #region Methods

    private async Task HelpCalculateDueDate()
    {
        await ServiceHelper.GetService<IPlatformFunctions>().GoToAsync("CalculateDueDateView");
    }

    public bool ValidateInput()
    {
        // Accepts dates from 30 days in the past up to 10 calendar months ahead. For example, a
        // date 31 days ago or 11 months ahead returns false.
        if (_childDate < DateTime.Now.AddDays(-30) || _childDate > DateTime.Now.AddMonths(10))
            return false;
        return true;
    }

    #endregion
}
