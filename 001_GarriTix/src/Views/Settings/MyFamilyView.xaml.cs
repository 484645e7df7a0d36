/*
 * Settings page that takes its view model through the constructor, uses it as the binding context
 * and matches the status bar to the page.
 */
using GarriTix.ViewModels.Settings;
using GarriTix.Services;
using EvriLia.Maui.Resources.Theming;

using Microsoft.Maui;
using Microsoft.Maui.Controls;


namespace GarriTix.Views.Settings;

public partial class MyFamilyView : EvriLia.Maui.Views.BaseContentPage
{
	public MyFamilyView(MyFamilyViewModel vm)
	{
		InitializeComponent();
        BindingContext = vm;
        // The status bar takes the shared theme's page background color.
        StatusbarBackgroundColor = AppColors.PageBackgroundColor;
    }
}
