/*
 * Startup page with no view model set here.
 */
namespace EvriLia.Maui.Views;

public partial class StartupView : BaseContentPage
{
	public StartupView()
	{
		InitializeComponent();
	}
}
