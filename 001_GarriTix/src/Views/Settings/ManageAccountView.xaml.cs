/*
 * Builds the page from its markup, binds the view model passed to the constructor, and sets
 * StatusbarBackgroundColor to the page background color.
 */
using GarriTix.ViewModels.Settings;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Settings;

public partial class ManageAccountView : BaseContentPage
{
	public ManageAccountView(ManageAccountViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
        StatusbarBackgroundColor = AppColors.PageBackgroundColor;
    }
}
