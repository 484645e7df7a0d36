/*
 * Describes the notification step of onboarding: the constructor tags it with the Notification
 * template type and its runtime class name, and it exposes an embedded image resource path.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.OnBoarding;

public class NotificationsTemplateModel : ObservableObject, ITemplateBaseTemplateModel
{
    public int TemplateType { get; set; }
    public string TemplateName { get; set; }
    
    public string NotificationImageString => "GarriTix.Resources.EmbeddedImages.notification_image.png";
        
    public NotificationsTemplateModel()
    {
        TemplateType = (int)OnboardingTemplateTypeEnum.Notification;
        TemplateName = GetType().Name;
    }
}
