/*
 * Builds the page from XAML, binds it to the injected view model, and hands that view model the
 * page's canvas control.
 */
using GarriTix.ViewModels.Stage;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Stage;

public partial class ComposeShareView : BaseContentPage
{
	public ComposeShareView(ComposeShareViewModel vm)
	{
		InitializeComponent();

		BindingContext = vm;
		// Runs after InitializeComponent, which assigns the XAML-named canvas field; before that
		// call the field is still null.
		vm.SkiaCanvasView = SkiaCanvasView;
		StatusbarBackgroundColor = AppColors.PageBackgroundColor;
	}
}
