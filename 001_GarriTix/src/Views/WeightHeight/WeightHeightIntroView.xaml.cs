/*
 * Builds the view's components, then binds them to the supplied intro view model.
 */
using GarriTix.ViewModels.WeightHeight;

namespace GarriTix.Views.WeightHeight;

public partial class WeightHeightIntroView
{
    public WeightHeightIntroView(WeightHeightIntroViewModel vm)
    {
        InitializeComponent();
        
        BindingContext = vm;
    }
}
