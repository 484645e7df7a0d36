namespace EvriLia.Maui.Views;

public partial class SimpleWebView : BaseContentPage
{
	/// <summary>
	/// The Source is bound in XAML, so the view model must be set as BindingContext elsewhere.
	/// </summary>
	public SimpleWebView()
	{
		InitializeComponent();
	}
}
