/*
 * Shows one contraction row by copying its start time, duration, interval and image visibility
 * from bindable properties into named child elements from the XAML. A value set by binding or
 * through a wrapper property goes into the bindable store. MAUI then calls the matching static
 * callback, which casts the bindable back to this view and writes the new value onto its label or
 * image. Only the value is written, so each row's text comes entirely from what the binding
 * supplies.
 */
using Microsoft.Maui.Controls;

namespace GarriTix.Controls;

public partial class ContractionItemView : BaseContentView
{
    public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image),
    typeof(string),
    typeof(ContractionItemView),
    propertyChanged: ImageSourcePropertyChanged, defaultValue: string.Empty);
    /// <summary>
    /// The default is an empty string, and MAUI calls the change callback only when the value
    /// differs from the current one. Setting an empty string therefore leaves the label's XAML text
    /// as it was.
    /// </summary>
    public static readonly BindableProperty StartTimeProperty = BindableProperty.Create(nameof(StartTime),
        typeof(string),
        typeof(ContractionItemView),
        propertyChanged: StartTimePropertyChanged, defaultValue: string.Empty);
    public static readonly BindableProperty DurationProperty = BindableProperty.Create(nameof(Duration),
        typeof(string),
        typeof(ContractionItemView),
        propertyChanged: DurationPropertyChanged, defaultValue: string.Empty);
    public static readonly BindableProperty IntervalProperty = BindableProperty.Create(nameof(Interval),
        typeof(string),
        typeof(ContractionItemView),
        propertyChanged: IntervalPropertyChanged, defaultValue: string.Empty);
    /// <summary>
    /// Defaults to true, so the image stays visible unless a binding sets false; assigning true
    /// again raises no callback.
    /// </summary>
    public static readonly BindableProperty IsImageVisibleProperty = BindableProperty.Create(nameof(IsImageVisible),
        typeof(bool),
        typeof(ContractionItemView),
        propertyChanged: IsImageVisiblePropertyChanged, defaultValue: true);
    public ContractionItemView()
    {
        // Builds the XAML children (StartTimeLabel, DurationLabel, IntervalLabel, CtlImage) that
        // the static callbacks write into.
        InitializeComponent();
    }

    public string Image
    {
        get => GetValue(ImageProperty).ToString();
        set => SetValue(ImageProperty, value);
    }
    public string StartTime
    {
        // The stored value is an object, so ToString turns it back into text; for a string it
        // returns the same characters.
        get => GetValue(StartTimeProperty).ToString();
        set => SetValue(StartTimeProperty, value);
    }
    public string Duration
    {
        get => GetValue(DurationProperty).ToString();
        set => SetValue(DurationProperty, value);
    }
    public string Interval
    {
        get => GetValue(IntervalProperty).ToString();
        set => SetValue(IntervalProperty, value);
    }
    public bool IsImageVisible
    {
        get => (bool)GetValue(IsImageVisibleProperty);
        set => SetValue(IsImageVisibleProperty, value);
    }

    private static void ImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var label = (ContractionItemView)bindable;
    }
    private static void StartTimePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var checkListDoneItem = (ContractionItemView)bindable;
        // A null value skips the update, so the label keeps its previous text rather than being
        // cleared.
        if (newValue is not null)
        {
            var labelTitle = (string)newValue;
            checkListDoneItem.StartTimeLabel.Text = labelTitle;
        }
    }
    private static void DurationPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var checkListDoneItem = (ContractionItemView)bindable;
        if (newValue is not null)
        {
            var labelTitle = (string)newValue;
            checkListDoneItem.DurationLabel.Text = labelTitle;
        }
    }
    private static void IntervalPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var checkListDoneItem = (ContractionItemView)bindable;
        if (newValue is not null)
        {
            var labelTitle = (string)newValue;
            checkListDoneItem.IntervalLabel.Text = labelTitle;
        }
    }
    private static void IsImageVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var checkListDoneItem = (ContractionItemView)bindable;
        if (newValue is not null)
        {
            // The property is declared as bool, so this unboxing cast matches what SetValue
            // accepted.
            var isChecked = (bool)newValue;
            checkListDoneItem.CtlImage.IsVisible = isChecked;
        }
    }
}
