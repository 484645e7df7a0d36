/*
 * Draws a progress bar as a two-column grid. A rounded track spans both columns, the fill occupies
 * the first column, and the columns' star widths split the bar by the clamped percentage. Every
 * bindable property calls the same Update, which rewrites all the visuals. The constructor runs
 * Update once so the defaults show before any binding.
 */
using Microsoft.Maui.Controls.Shapes;
using EvriLia.Maui.Resources.Theming;

namespace EvriLia.Maui.Controls;

// Horizontal bar filled to Percentage (0-100), with the percent as text when ShowProcentText is set.
public class TmProgressBar : ContentView
{
    public static readonly BindableProperty PercentageProperty = BindableProperty.Create(nameof(Percentage), typeof(float), typeof(TmProgressBar), 0f, propertyChanged: Update);
    public static readonly BindableProperty ShowProcentTextProperty = BindableProperty.Create(nameof(ShowProcentText), typeof(bool), typeof(TmProgressBar), false, propertyChanged: Update);
    public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(TmProgressBar), null, propertyChanged: Update);
    public static readonly BindableProperty BarColorProperty = BindableProperty.Create(nameof(BarColor), typeof(Color), typeof(TmProgressBar), null, propertyChanged: Update);
    public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(TmProgressBar), 0d, propertyChanged: Update);

    private readonly Border track = new() { StrokeThickness = 0 };
    private readonly Border fill = new() { StrokeThickness = 0 };
    private readonly Label text = new() { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
    /// <summary>
    /// The columns start at one star each; Update replaces them with percent and 100-minus-percent
    /// stars.
    /// </summary>
    private readonly Grid grid = new() { ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star) } };

    public TmProgressBar()
    {
        grid.Add(track);
        Grid.SetColumnSpan(track, 2);
        // The fill stays in column 0 only, so its width follows that column.
        grid.Add(fill);
        grid.Add(text);
        Grid.SetColumnSpan(text, 2);
        Content = grid;
        Update(this, null, null);
    }

    public float Percentage { get => (float)GetValue(PercentageProperty); set => SetValue(PercentageProperty, value); }
    public bool ShowProcentText { get => (bool)GetValue(ShowProcentTextProperty); set => SetValue(ShowProcentTextProperty, value); }
    public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
    public Color BarColor { get => (Color)GetValue(BarColorProperty); set => SetValue(BarColorProperty, value); }
    public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }

    private static void Update(BindableObject bindable, object oldValue, object newValue)
    {
        var bar = (TmProgressBar)bindable;
        // Values outside the range are clamped: 130 shows as full and 100%, and -5 shows as empty.
        var percent = Math.Clamp(bar.Percentage, 0f, 100f);
        bar.grid.ColumnDefinitions[0].Width = new GridLength(percent, GridUnitType.Star);
        bar.grid.ColumnDefinitions[1].Width = new GridLength(100 - percent, GridUnitType.Star);
        // Gray200 is a fixed colour. The Primary500 fallback reads the palette, so before
        // AppColors.Init the fill is transparent.
        bar.track.BackgroundColor = bar.BarBackgroundColor ?? AppColors.Gray200Color;
        bar.fill.BackgroundColor = bar.BarColor ?? AppColors.Primary500Color;
        bar.track.StrokeShape = new RoundRectangle { CornerRadius = bar.CornerRadius };
        bar.fill.StrokeShape = new RoundRectangle { CornerRadius = bar.CornerRadius };
        bar.text.IsVisible = bar.ShowProcentText;
        // Math.Round rounds halves to even: 42.5 gives 42% and 43.5 gives 44%.
        bar.text.Text = $"{Math.Round(percent)}%";
    }
}
