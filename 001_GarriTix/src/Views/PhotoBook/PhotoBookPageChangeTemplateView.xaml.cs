/*
 * Page that builds its XAML controls, then binds them to the injected view model.
 */
using GarriTix.ViewModels.PhotoBook;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PhotoBook;

public partial class PhotoBookPageChangeTemplateView : BaseContentPage
{
	public PhotoBookPageChangeTemplateView(PhotoBookPageChangeTemplateViewModel vm)
	{		
		 InitializeComponent();
		 // Set after InitializeComponent so the XAML bindings resolve against vm.
		 BindingContext = vm;
	}
}
