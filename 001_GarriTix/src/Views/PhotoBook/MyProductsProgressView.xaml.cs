// Code-behind of MyProductsProgressView: progress of downloading a product's images or exporting it to PDF.
using GarriTix.ViewModels.PhotoBook;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PhotoBook;

public partial class MyProductsProgressView : BaseContentPage
{
    public MyProductsProgressView(MyProductsProgressViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
