/*
 * Sets up the photo-book product editing page by creating its XAML content, binding it to the
 * injected view model, and giving the status bar the theme's page background colour.
 */
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui.Layouts;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PhotoBook;

public partial class MyProductsEditView : BaseContentPage
{
    public MyProductsEditView(ViewModels.PhotoBook.MyProductsEditViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        
        StatusbarBackgroundColor = AppColors.PageBackgroundColor;
    }
}
