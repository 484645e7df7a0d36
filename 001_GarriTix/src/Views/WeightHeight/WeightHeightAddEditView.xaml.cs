/*
 * Page code-behind that uses the injected view model as its binding context and focuses the named
 * date picker when the date is tapped.
 */
using GarriTix.ViewModels.WeightHeight;
using EvriLia.Maui.Views;

namespace GarriTix.Views.WeightHeight;

public partial class WeightHeightAddEditView : BaseContentPage
{
	public WeightHeightAddEditView(WeightHeightAddEditViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
    }

    public void HandleDate_Tapped(System.Object sender, System.EventArgs e)
    {
        MyDatePicker.Focus();
    }
}
