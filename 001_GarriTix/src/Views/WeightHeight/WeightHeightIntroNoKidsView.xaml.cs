/*
 * Builds the page from its XAML markup and makes the view model passed to the constructor its
 * binding context.
 */
namespace GarriTix.Views.WeightHeight;

using EvriLia.Maui.Views;
using ViewModels.WeightHeight;

/// <summary>
/// Interaction logic for WeightHeightIntroNoKidsView.xaml.
/// </summary>
public partial class WeightHeightIntroNoKidsView : BaseContentPage
{
    public WeightHeightIntroNoKidsView(WeightHeightIntroNoKidsViewModel vm)
    {
        this.InitializeComponent();

        // Elements created by InitializeComponent inherit this context for their bindings.
        this.BindingContext = vm;
    }
}
