/*
 * Sets up a weight chart page whose view model is handed references to the child menu, the chart
 * scroll view and the chart view, so it can drive scrolling and drawing itself. Each time the page
 * appears, it builds a fresh line chart and a separate y-axis chart from theme colours and the
 * screen size. The main chart gets the screen width left over after the view model's y-axis
 * column. Taps on the page are passed to the chart view as positions relative to that view.
 */
using GarriTix.Controls.Charts;
using GarriTix.ViewModels.WeightHeight;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Devices;
using SkiaSharp.Views.Maui;
using EvriLia.Maui.Views;

namespace GarriTix.Views.WeightHeight;

public partial class WeightHeightView : BaseContentPage
{
    /// <summary>
    /// Width in device-independent units given to the scrollable chart; it stays 0 until
    /// OnAppearing runs and keeps its last value after that.
    /// </summary>
    float mainChartWidth = 0f;

    public WeightHeightView(WeightHeightViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;

        if (BindingContext != null)
        {
            ((WeightHeightViewModel)BindingContext).ChildMenu = ChildMenu;
            ((WeightHeightViewModel)BindingContext).ChartScrollView = ChartScroll;
            ((WeightHeightViewModel)BindingContext).ChartView = ChartView;           
        }

        StatusbarBackgroundColor = EvriLia.Maui.Resources.Theming.AppColors.PageBackgroundColor;
    }

    protected override void OnAppearing()
    {

        SkiaSharp.SKColor mainChartColor = EvriLia.Maui.Resources.Theming.AppColors.Primary500Color.ToSKColor();
        SkiaSharp.SKColor axisColor = EvriLia.Maui.Resources.Theming.AppColors.Primary500Color.ToSKColor();
        SkiaSharp.SKColor backgroundColor = EvriLia.Maui.Resources.Theming.AppColors.Gray100Color.ToSKColor();

        // Converts the pixel width to device-independent units, e.g. 1080 px at density 2.75 gives
        // about 392.7.
        double screenWidth = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;

        float screenScale = (float)DeviceDisplay.MainDisplayInfo.Density;
        // Margin, text, point and line sizes are scaled by density, so a margin of 20 becomes 60
        // at density 3.
        float margin = 20 * screenScale;

        bool useMetric = true;

        if (BindingContext is WeightHeightViewModel vm)
        {
            mainChartWidth = (float)screenWidth - vm.YAxisChartWidth;

            vm.SetScrollableChartMargin(margin);

            // If YAxisChartWidth is at least the screen width, the view model keeps its previous
            // scrollable width, but both charts still receive this non-positive value.
            if (mainChartWidth > 0)
            {
                vm.SetScrollableChartWidth(mainChartWidth);
            }

            // Stays true when the binding context is not a WeightHeightViewModel.
            useMetric = vm.UseMetric;
        }

        // The charts are rebuilt on every appearance, so a changed theme or UseMetric setting
        // takes effect the next time the page shows.
        BrivanoLineChart mainChart = new BrivanoLineChart()
        {
            LineAreaAlpha = 150,
            LineColor = mainChartColor,
            BackgroundColor = backgroundColor,
            AxisColor = axisColor,
            Margin = margin,
            LabelTextSize = 12 * screenScale,
            PointSize = 8 * screenScale,
            LineSize = 3 * screenScale,
            ScreenScale = screenScale,
            ParentViewWidth = mainChartWidth,
            ValueType = BrivanoEntryValueType.Weight,
            HideYAxis = true,
            HideTitles = true,
            UseMetric = useMetric
        };

        BrivanoChartYAxis yAxisChart = new BrivanoChartYAxis()
        {
            LineColor = mainChartColor,
            BackgroundColor = backgroundColor,
            AxisColor = axisColor,
            Margin = margin,
            LabelTextSize = 12 * screenScale,
            PointSize = 9 * screenScale,
            LineSize = 2 * screenScale,
            ScreenScale = screenScale,
            ParentViewWidth = mainChartWidth,
            ValueType = BrivanoEntryValueType.Weight,
            HideYAxis = true,
            HideTitles = true,
            UseMetric = useMetric
        };

        AxisView.Chart = yAxisChart;
        ChartView.Chart = mainChart;

        base.OnAppearing();
    }

    protected override async void OnDisappearing()
    {
        base.OnDisappearing();

        await Task.FromResult(true);
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        var pos = e.GetPosition(ChartView);
        // GetPosition can return null, and in that case the tap is ignored.
        if (pos != null)
        {
            ChartView.OnTappedAction((Point)pos);
        }
    }    
}
