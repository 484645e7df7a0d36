using System.Diagnostics;
using GarriTix.ViewModels.PhotoBook;
using Microsoft.Maui.Layouts;
using EvriLia.Maui.Converters;

namespace GarriTix.Views.PhotoBook;

/// <summary>
/// Represents a page that displays grid templates
/// </summary>
public partial class MyProductsCreateTemplateView
{
    public MyProductsCreateTemplateView(MyProductsCreateTemplateViewModel vm)
    {
        // Builds the XAML tree, so named elements stay null until this call.
        InitializeComponent();
        BindingContext = vm;
    }

    /// <summary>
    /// Only the upward swipe raises this handler; the rightward swipe runs TemplateSwipeBackCommand
    /// through its binding instead.
    /// </summary>
    void SwipeGestureRecognizer_Swiped(System.Object sender, Microsoft.Maui.Controls.SwipedEventArgs e)
    {
        Trace.WriteLine(e.Direction);
    }
}
