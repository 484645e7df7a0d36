/*
 * Gives the page a no-argument constructor that only loads its XAML layout.
 */
using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels.PhotoBook;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PhotoBook;

public partial class MyProductsView : BaseContentPage
{
    public MyProductsView()
    {
        // Named XAML elements stay null until this call creates them.
        InitializeComponent();
    }
}
