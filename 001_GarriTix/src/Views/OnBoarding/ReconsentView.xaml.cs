// Code-behind of ReconsentView: shown while the member gives consent again on the web page it opens.
using GarriTix.ViewModels.OnBoarding;
using EvriLia.Maui.Views;

namespace GarriTix.Views.OnBoarding;

public partial class ReconsentView : BaseContentPage
{
    public ReconsentView(ReconsentViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
