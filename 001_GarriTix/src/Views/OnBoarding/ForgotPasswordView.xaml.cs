/*
 * Builds the forgot-password page's XAML, then binds it to the view model passed into the
 * constructor.
 */
using GarriTix.ViewModels.OnBoarding;
using EvriLia.Maui.Views;

namespace GarriTix.Views.OnBoarding;

public partial class ForgotPasswordView : BaseContentPage
{
	public ForgotPasswordView(ForgotPasswordViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}
}
