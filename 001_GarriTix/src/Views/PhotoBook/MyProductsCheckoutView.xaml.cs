/*
 * Wires the XAML page to its view model and gives that view model the page's WebView element.
 */
using GarriTix.ViewModels.PhotoBook;
using Microsoft.Maui.Controls;

namespace GarriTix.Views.PhotoBook
{

    public partial class MyProductsCheckoutView
    {
        public MyProductsCheckoutView(MyProductsCheckoutViewModel vm)
        {
            // Must run first so the WebView element exists before it is handed to the view model.
            InitializeComponent();

            BindingContext = vm;

            vm.WebView = WebView;
        }
    }
}
