/*
 * Builds the photo cropping page and adjusts it from two pickers. The constructor sets the view
 * model as binding context, subscribes both picker handlers and rebuilds the display picker's list
 * without two options. The cropping picker sets the frame's padding by crop shape. The display
 * picker sets the view model's ShowSizeLabels flag from the selected text.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui;
using EvriLia.Maui.ViewModels;
using EvriLia.Maui.Services.Interfaces;

namespace EvriLia.Maui.Views
{
    public partial class PhotoCroppingView : BaseContentPage
    {
        public PhotoCroppingView(PhotoCroppingViewModel photoCroppingViewModel, ICommonNavigator commonNavigator) : base(commonNavigator: commonNavigator)
        {
            InitializeComponent();
            BindingContext = photoCroppingViewModel;
            // The subscriptions must come after InitializeComponent, because the named pickers are
            // created there.
            SsCroppingPicker.SelectedIndexChanged += SsCroppingPicker_SelectedIndexChanged;
            SsDisplayPicker.SelectedIndexChanged += SsDisplayPicker_SelectedIndexChanged;
            CheckAvailableDisplayTypes();
        }
        private void CheckAvailableDisplayTypes()
        {
            // listalla valmiina SsDisplayPickerin itemit
            List<string> tempList = [.. SsDisplayPicker.Items];
            // Tarkista ja poista vain jos vaihtoehdot löytyvät
            if (tempList.Contains("Width-height sizes"))
            {
                tempList.Remove("Width-height sizes"); // Poistetaan vaihtoehto
            }
            if (tempList.Contains("Show pick rectangle"))
            {
                tempList.Remove("Show pick rectangle"); // Poistetaan vaihtoehto
            }
            // The display handler indexes ItemsSource, so this assignment is what that handler
            // reads.
            SsDisplayPicker.ItemsSource = tempList;
        }
        private void SsCroppingPicker_SelectedIndexChanged(object? sender, EventArgs e)
        {
            var picker = (Picker)sender!;
            // Any other item, including null when nothing is selected, falls to the default
            // padding.
            switch (picker.SelectedItem)
            {
                case "Landscape":
                    lframe.Padding = new Thickness(20, 20, 20, 20);
                    break;
                case "Square":
                    // Square uses 75 on the left and right against 20 for Landscape, which narrows
                    // the frame horizontally by 110 units.
                    lframe.Padding = new Thickness(75, 20, 75, 20);
                    break;
                default:
                    lframe.Padding = new Thickness(40, 20, 40, 20);
                    break;
            }
        }
        private void SsDisplayPicker_SelectedIndexChanged(object? sender, EventArgs e)
        {
            var viewModel = (PhotoCroppingViewModel)BindingContext;
            var picker = (Picker)sender;
            // SelectedIndex is -1 when nothing is selected, so the index is checked before
            // indexing ItemsSource.
            if (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.ItemsSource.Count)
            {
                var selectedItem = (string)picker.ItemsSource[picker.SelectedIndex];  // Teksti
                // Aseta ShowSizeLabels bindingContextissa SelectedText perusteella
                viewModel.ShowSizeLabels = selectedItem == "Show pick rectangle";
            }
        }
    }
}
