/*
 * Settings page that binds its XAML layout to the constructor-supplied view model.
 */
using EvriLia.Maui.Views;
using GarriTix.ViewModels.Settings;

namespace GarriTix.Views.Settings;

public partial class ShareAppLinkView : BaseContentPage
{
    public ShareAppLinkView(ShareAppLinkViewModel vm)
    {
        InitializeComponent();
        // Set after InitializeComponent, once the XAML elements exist.
        BindingContext = vm;
    }
}
