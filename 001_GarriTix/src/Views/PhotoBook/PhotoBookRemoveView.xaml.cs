using GarriTix.ViewModels.PhotoBook;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PhotoBook;

public partial class PhotoBookRemoveView : BaseContentPage
{
	/// <summary>
	/// View model comes from the caller, typically dependency injection; the page never creates
	/// one.
	/// </summary>
	public PhotoBookRemoveView(PhotoBookRemoveViewModel vm)
	{
		// Must run before setting BindingContext so XAML bindings attach to this view model.
		InitializeComponent();
		// bind our view to our view model
		BindingContext = vm;
	}
}
