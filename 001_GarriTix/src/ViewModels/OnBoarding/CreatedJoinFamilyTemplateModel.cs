/*
 * Decides whether the family step shows a join-family invitation or a welcome screen.
 * `CreatedJoinFamilyOnAppearingAsync` refreshes the in-app notifications and looks for the first
 * family invite. If it finds one, it sets the titles and image and turns on `ShowJoinFamily`.
 * Otherwise it turns on `ShowWelcomeFamily`. The invite it found stays in
 * `_notificationFamilyInvite` for other code to read.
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
using System.Collections.ObjectModel;

namespace GarriTix.ViewModels.OnBoarding;

public class CreatedJoinFamilyTemplateModel : ObservableObject, ITemplateBaseTemplateModel
{
    /// <summary>
    /// Set only when a family invite notification is found; otherwise it keeps its earlier value.
    /// </summary>
    public NotificationModel _notificationFamilyInvite;
    private string _inviteFamilyImage = string.Empty;
    /// <summary>
    /// Replaced by the service's list only after a successful update. After a failed update it
    /// keeps its earlier contents, which start empty.
    /// </summary>
    private ObservableCollection<NotificationModel> notifications = [];
    private bool _showJoinFamily;
    private bool _showWelcomeFamily;
    private string _subTitle = string.Empty;
    private string _mainTitle = string.Empty;

    public int TemplateType { get; set; }
    public string TemplateName { get; set; }

    public CreatedJoinFamilyTemplateModel()
    {
        TemplateType = (int)OnboardingTemplateTypeEnum.CreatedJoinFamily;
        TemplateName = GetType().Name;
    }

    #region Properties

    public string InviteFamilyImage
    {
        get => _inviteFamilyImage;
        set => SetProperty(ref _inviteFamilyImage, value);
    }

    public bool ShowJoinFamily
    {
        get => _showJoinFamily;
        set => SetProperty(ref _showJoinFamily, value);
    }

    public bool ShowWelcomeFamily
    {
        get => _showWelcomeFamily;
        set => SetProperty(ref _showWelcomeFamily, value);
    }

    public string SubTitle
    {
        get => _subTitle;
        set => SetProperty(ref _subTitle, value);
    }

    public string MainTitle
    {
        get => _mainTitle;
        set => SetProperty(ref _mainTitle, value);
    }

    /// <summary>
    /// Embedded resource path of the welcome illustration.
    /// </summary>
    public string WelcomeImageString => "GarriTix.Resources.EmbeddedImages.welcome_illustration.png";

    #endregion

    #region Methods

    public async Task CreatedJoinFamilyOnAppearingAsync(IInAppNotificationService inAppNotificationService)
    {
        var seen = await inAppNotificationService.UpdateNotifications();
        if (seen.WasSuccessful)
        {
            notifications = inAppNotificationService.Notifications;
        }

        // With no notifications, or none of type `FamilyInvite`, control falls through to the
        // welcome branch.
        if (notifications.Count > 0)
        {
            if (notifications.Any(x => x.NotificationType == NotificationType.FamilyInvite))
            {
                _notificationFamilyInvite = notifications.First(x => x.NotificationType == NotificationType.FamilyInvite);

                MainTitle = AppResources.Do_You_Want_To_Join_The_Family;
                // The subtitle is the invite's title, a space, then the translated explanation.
                SubTitle = _notificationFamilyInvite?.Title + " " + AppResources.You_Can_Choose_To_Join_The_Family_Or_Create_Your_Own_Family;

                // The image is replaced only when the invite has one, so `InviteFamilyImage`
                // otherwise keeps its previous value, which starts empty.
                if (_notificationFamilyInvite?.ImageSource != null)
                {
                    InviteFamilyImage = _notificationFamilyInvite.ImageSource;
                }
                ShowJoinFamily = true;
                // Returning here keeps `ShowWelcomeFamily` from being set alongside
                // `ShowJoinFamily`.
                return;
            }
        }
        ShowWelcomeFamily = true;
    }

    #endregion
}
