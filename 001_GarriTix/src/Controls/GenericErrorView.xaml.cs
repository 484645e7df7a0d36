/*
 * Code-behind for an error view that just loads its XAML-defined layout.
 */
using GarriTix.Resources.Translations;

namespace GarriTix.Controls;

public partial class GenericErrorView : ContentView
{
	public GenericErrorView()
	{
		InitializeComponent();
	}
}
