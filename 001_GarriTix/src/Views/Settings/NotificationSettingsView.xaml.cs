/*
 * Builds the notification settings page, gives its status bar the page background colour, and
 * binds the page to the view model passed into the constructor.
 */
using GarriTix.ViewModels.Settings;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Settings;

public partial class NotificationSettingsView : BaseContentPage 
{
    public NotificationSettingsView(NotificationSettingsViewModel vm)
    {
        InitializeComponent();

        StatusbarBackgroundColor = AppColors.PageBackgroundColor;
        
        BindingContext = vm;
    }
}
