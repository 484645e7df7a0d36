/*
 * Loads the page markup, then binds it to the view model passed in.
 */
namespace GarriTix.Views.Settings;

using GarriTix.ViewModels.Settings;

public partial class SeparateAccountsView : EvriLia.Maui.Views.BaseContentPage
{
	public SeparateAccountsView(SeparateAccountsViewModel vm)
	{
		InitializeComponent();
        // Bindings declared in the loaded markup now resolve against this view model.
        BindingContext = vm;
    }
}
