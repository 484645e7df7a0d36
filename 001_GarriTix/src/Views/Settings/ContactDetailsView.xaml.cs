/*
 * Settings page that binds an injected view model and, as each address field completes, moves
 * keyboard focus on to the next field.
 */
using GarriTix.ViewModels.Settings;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Settings;

public partial class ContactDetailsView : BaseContentPage
{
	public ContactDetailsView(ContactDetailsViewModel vm)
	{
		InitializeComponent();

		BindingContext = vm;
		StatusbarBackgroundColor = AppColors.PageBackgroundColor;
	}

	/// <summary>
	/// Focus goes to each wrapper's inner EntryControl, giving the order EntryCoAddress, then
	/// EntryPostalCode, then EntryCity.
	/// </summary>
	private void entryAddress_Completed(object sender, EventArgs e) => EntryCoAddress.EntryControl.Focus();
	private void entryCoAddress_Completed(object sender, EventArgs e) => EntryPostalCode.EntryControl.Focus();
	private void entryPostalCode_Completed(object sender, EventArgs e) => EntryCity.EntryControl.Focus();

}
