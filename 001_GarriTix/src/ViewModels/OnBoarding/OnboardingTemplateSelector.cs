/*
 * Picks the view template for each onboarding step from its `TemplateType` number. Each known type
 * maps to one settable `DataTemplate` property. Items that are null, do not implement
 * `ITemplateBaseTemplateModel` or carry an unknown type number get a new empty `DataTemplate`.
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

public class OnboardingTemplateSelector : DataTemplateSelector
{
    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        if (item == null) return new DataTemplate();
        // A non-matching item makes the `as` cast yield null, so the switch falls to the default
        // arm.
        return (item as ITemplateBaseTemplateModel)?.TemplateType switch
        {
            (int)OnboardingTemplateTypeEnum.CreateAccount => CreateAccountTemplate,
            (int)OnboardingTemplateTypeEnum.VerifyAccount => VerifyAccountTemplate,
            (int)OnboardingTemplateTypeEnum.CreatedJoinFamily => CreatedJoinFamilyTemplate,
            (int)OnboardingTemplateTypeEnum.Pregnancy => PregnancyTemplate,
            (int)OnboardingTemplateTypeEnum.Children => ChildrenTemplate,
            (int)OnboardingTemplateTypeEnum.InvitePartner => InvitePartnerTemplate,
            (int)OnboardingTemplateTypeEnum.AdditionalInfo => AdditionalInfoTemplate,
            (int)OnboardingTemplateTypeEnum.Notification => NotificationTemplate,
            _ => new DataTemplate(),
        };
    }

    /// <summary>
    /// Each template starts empty and should be replaced by whoever builds the selector; an
    /// unreplaced one renders an empty template.
    /// </summary>
    public DataTemplate CreateAccountTemplate { get; set; } = new DataTemplate();
    public DataTemplate VerifyAccountTemplate { get; set; } = new DataTemplate();
    public DataTemplate CreatedJoinFamilyTemplate { get; set; } = new DataTemplate();
    public DataTemplate PregnancyTemplate { get; set; } = new DataTemplate();
    public DataTemplate ChildrenTemplate { get; set; } = new DataTemplate();
    public DataTemplate InvitePartnerTemplate { get; set; } = new DataTemplate();
    public DataTemplate AdditionalInfoTemplate { get; set; } = new DataTemplate();
    public DataTemplate NotificationTemplate { get; set; } = new DataTemplate();
}
