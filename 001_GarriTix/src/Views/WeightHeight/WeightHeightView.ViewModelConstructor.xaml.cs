namespace GarriTix.Views.WeightHeight;

/// <summary>
/// WeightHeightPage
/// </summary>
public partial class WeightHeightView : EvriLia.Maui.Views.BaseContentPage
{
    /// <summary>
    /// WeightHeight
    /// </summary>
    /// <param name="viewModel">ViewModel injected on initialization</param>
    public WeightHeightView(ViewModels.WeightHeight.WeightHeightViewModel viewModel)
    {
        // Builds the elements declared in the page's XAML; named elements stay null until this
        // runs, so it must come first.
        InitializeComponent();
    }

    /// <summary>
    /// OnAppearing
    /// </summary>
    protected override void OnAppearing()
    {
        // Keeps the appearing behaviour of BaseContentPage.
        base.OnAppearing();
    }

    private void OnSwipeLeft(object? sender, EventArgs e)
    {
    }
}
