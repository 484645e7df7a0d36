// Code-behind of TermsView: terms HTML in a web view.
using GarriTix.ViewModels.OnBoarding;
using EvriLia.Maui.Views;

namespace GarriTix.Views.OnBoarding;

public partial class TermsView : BaseContentPage
{
    public TermsView(TermsViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
