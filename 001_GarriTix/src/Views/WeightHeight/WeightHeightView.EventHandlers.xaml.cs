/*
 * Handles the weight-height page's events: it shows the inner top menu on arrival, passes slider
 * moves to the view model as a fraction, and turns carousel index changes into a position-change
 * call.
 */
namespace GarriTix.Views.WeightHeight;

using GarriTix.Resources.Languages;
using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels.WeightHeight;
using EvriLia.Maui.Views;

[XamlFilePath("Views/WeightHeight/WeightHeightView.xaml")]
public partial class WeightHeightView : BaseContentPage
{
    #region Methods

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
        DisplayOrHideInnerTopMenu(true);
    }

    async void Slider_ValueChanged(object? sender, ValueChangedEventArgs e)
    {
        if (sender is null || BindingContext is not WeightHeightViewModel vm)
            return;

        try
        {
            // The slider value is divided by 100, so a value of 75 reaches the view model as 0.75.
            var doubleValue = Convert.ToDouble(e.NewValue) / 100;
            await vm.OnSliderValueOrChildChanged(doubleValue);
        }
        catch (Exception ex)
        {
            // Errors are handled here because nothing outside an async void method can catch them.
            await vm.ErrorHandler.HandlerErrorAsync(ex, AppResources.SaveFailed);
        }
    }

    void OnChildrenCarouselIndexChanged(object? sender, int previousPosition)
    {
        // The current carousel Position becomes the new position, and the reported index becomes
        // the previous one.
        ChildSelectionCarouselView_PositionChanged(sender, new PositionChangedEventArgs(previousPosition, ChildSelectionCarouselView.Position));
    }
    #endregion
}
