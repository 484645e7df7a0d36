using GarriTix.ViewModels.PhotoBook;
 
using Microsoft.Maui.Controls.Xaml;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PhotoBook;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MyProductsCreateTemplateView : TemplateBaseContentPage
{
}
