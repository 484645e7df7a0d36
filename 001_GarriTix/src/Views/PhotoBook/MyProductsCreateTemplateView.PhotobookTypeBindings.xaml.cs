/*
 * Wires a page's controls to its data in code once the markup is loaded: a tap on the type
 * selection grid runs the view model's switch command, and each radio button's checked state syncs
 * both ways with one flag of a photobook type model.
 */
using GarriTix.ViewModels.PhotoBook;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PhotoBook;

public partial class MyProductsCreateTemplateView : TemplateBaseContentPage
{
	public MyProductsCreateTemplateView()
	{
		// This must run first, because the named controls used below are created here.
		InitializeComponent();

        var photobookTypeSwitchGesture = new TapGestureRecognizer();
        photobookTypeSwitchGesture.SetBinding(TapGestureRecognizer.CommandProperty,
            static (MyProductsCreateTemplateViewModel viewModel) => viewModel.PhotobookTypeSwitchCommand);
        PhotobookTypeSelectionGrid.GestureRecognizers.Add(photobookTypeSwitchGesture);

        // The lambda binding reads from each button's binding context, which must be a
        // PhotobookTypeTemplateModel.
        FirstPhotobookTypeRadioButton.SetBinding(RadioButton.IsCheckedProperty,
            static (PhotobookTypeTemplateModel photobookType) => photobookType.EmptyPhotobook, BindingMode.TwoWay);
        SecondPhotobookTypeRadioButton.SetBinding(RadioButton.IsCheckedProperty,
            static (PhotobookTypeTemplateModel photobookType) => photobookType.MyFirstYearPhotobook, BindingMode.TwoWay);
    }
}
