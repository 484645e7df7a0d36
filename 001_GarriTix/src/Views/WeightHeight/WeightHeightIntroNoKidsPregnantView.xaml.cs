/*
 * Builds the page's XAML-defined controls, then binds them to the view model passed into the
 * constructor.
 */
using GarriTix.ViewModels.WeightHeight;

namespace GarriTix.Views.WeightHeight;

public partial class WeightHeightIntroNoKidsPregnantView
{
    public WeightHeightIntroNoKidsPregnantView(WeightHeightIntroNoKidsPregnantViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
