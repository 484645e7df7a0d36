using EvriLia.Maui.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using System.Runtime.CompilerServices;

namespace EvriLia.Maui.Views;

[XamlFilePath("Views/PhotoCroppingView.xaml")]
public partial class PhotoCroppingView : BaseContentPage
{
    /// <summary>
    /// The view model comes in through the constructor, so this page must be created by the
    /// dependency container.
    /// </summary>
    public PhotoCroppingView(PhotoCroppingViewModel vm)
    {
        // Must run before the binding context is set so the XAML elements exist when bindings
        // attach.
        InitializeComponent();
        BindingContext = vm;
        StatusbarBackgroundColor = Colors.Black;
    }
}
