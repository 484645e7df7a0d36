/*
 * Creates the notifications page, bound to the view model it is given.
 */
using GarriTix.ViewModels.Story;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Story;

public partial class NotificationsView : BaseContentPage
{
	public NotificationsView(NotificationsViewModel vm)
	{
		InitializeComponent();
		// Bindings declared in the XAML resolve against this view model.
		BindingContext = vm;
	}
}
