/*
 * Builds a page from its XAML markup, binds it to the supplied view model, and colors the status
 * bar like the page background.
 */
using GarriTix.ViewModels.MyFriends;
using EvriLia.Maui.Views;

namespace GarriTix.Views.MyFriends;

public partial class InviteFriendView : BaseContentPage
{
	public InviteFriendView(InviteFriendViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
		StatusbarBackgroundColor = EvriLia.Maui.Resources.Theming.AppColors.PageBackgroundColor;
	}
}
