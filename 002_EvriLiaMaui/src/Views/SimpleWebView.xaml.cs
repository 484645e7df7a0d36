/*
 * Page whose view model comes through constructor injection.
 */
namespace EvriLia.Maui.Views;

public partial class SimpleWebView : BaseContentPage
{
	public SimpleWebView(ViewModels.SimpleWebViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}
}
