/*
 * A settings page that receives its view model through its constructor, binds to it, and colors
 * the status bar to match the page background.
 */
using GarriTix.ViewModels.Settings;
using Microsoft.Extensions.DependencyInjection;
using EvriLia.Maui;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;


namespace GarriTix.Views.Settings;

public partial class SelectSkinToneView : BaseContentPage
{
    public SelectSkinToneView(SelectSkinToneViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        StatusbarBackgroundColor = AppColors.PageBackgroundColor;
    }
}
