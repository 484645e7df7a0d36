// Code-behind of MyProductsCartView: the view model loads the cart into the page's web view.
using GarriTix.ViewModels.PhotoBook;

namespace GarriTix.Views.PhotoBook
{
    public partial class MyProductsCartView
    {
        public MyProductsCartView(MyProductsCartViewModel vm)
        {
            InitializeComponent();

            BindingContext = vm;

            vm.WebView = WebView;
        }
    }
}
