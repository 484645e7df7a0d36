/*
 * Builds the country selection page from its XAML, binds the given view model as its data, and
 * colors the status bar like the page background.
 */
using GarriTix.ViewModels.OnBoarding;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.OnBoarding;

public partial class CountrySelectionView : BaseContentPage
{
	public CountrySelectionView(CountrySelectionViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
		StatusbarBackgroundColor = AppColors.PageBackgroundColor;
	}
}
