/*
 * Page that builds its XAML content and binds it to the ContractionTimerViewModel received through
 * its constructor.
 */
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Models.Local;
using GarriTix.ViewModels.Stage;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Stage;

public partial class ContractionTimerView : BaseContentPage
{
    public ContractionTimerView(ContractionTimerViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
