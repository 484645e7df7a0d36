/*
 * Page code-behind that loads its XAML layout, then binds it to the view model passed in.
 */
using EvriLia.Maui.Views;
using GarriTix.ViewModels.PhotoBook;

namespace GarriTix.Views.PhotoBook;

public partial class PhotoBooksIntroView : BaseContentPage
{
    public PhotoBooksIntroView(PhotoBooksIntroViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
