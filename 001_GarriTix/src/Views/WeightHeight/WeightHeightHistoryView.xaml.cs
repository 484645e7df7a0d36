/*
 * Builds the XAML-defined view, then binds it to the history view model passed into its
 * constructor.
 */
using GarriTix.ViewModels.WeightHeight;

namespace GarriTix.Views.WeightHeight;

public partial class WeightHeightHistoryView
{
    public WeightHeightHistoryView(WeightHeightHistoryViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
