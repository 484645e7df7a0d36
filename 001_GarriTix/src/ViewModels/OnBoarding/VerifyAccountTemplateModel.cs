/*
 * Backs the account verification step, whose only action opens the device's mail client through
 * `IMailClientService`.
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

public class VerifyAccountTemplateModel : ObservableObject, ITemplateBaseTemplateModel
{
    public int TemplateType { get; set; }
    public string TemplateName { get; set; }
    public ICommand OpenEmailClientCommand => new Command(OpenEmailClientAsync);

    public VerifyAccountTemplateModel()
    {
        TemplateType = (int)OnboardingTemplateTypeEnum.VerifyAccount;
        TemplateName = GetType().Name;
    }

    private void OpenEmailClientAsync()
    {
        // Runs synchronously despite the method name; the service is resolved on every call.
        ServiceHelper.GetService<IMailClientService>().OpenMail();
    }
}
