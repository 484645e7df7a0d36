/*
 * Builds the view's markup-defined controls, then binds them to the view model passed in.
 */
using GarriTix.Resources.Translations;
using GarriTix.ViewModels;
using GarriTix.ViewModels.PointShop;
using Microsoft.Maui.Platform;
using EvriLia.Maui.Resources.Theming;


namespace GarriTix.Views.PointShop;

public partial class ScannerHistoryView
{
	public ScannerHistoryView(ScannerHistoryViewModel vm)
	{
		InitializeComponent();
		// Bindings declared in the markup read their values from this view model.
		BindingContext = vm;
	}

}
