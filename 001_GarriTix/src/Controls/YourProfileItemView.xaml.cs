/*
 * A reusable MAUI row view for profile lists whose two bindable properties push new values
 * straight into the Title label and Divider element declared in its XAML.
 */
using Microsoft.Maui.Controls;

namespace GarriTix.Controls;

public partial class YourProfileItemView : ContentView
{
    /// <summary>
    /// The change callback copies each new value into Title.Text; the empty-string default raises
    /// no change, so the label shows its XAML text until a value is set.
    /// </summary>
    public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(
        nameof(TitleText),
        typeof(string),
        typeof(YourProfileItemView),
        "",
        propertyChanged: TitleTextPropertyChanged);

    /// <summary>
    /// Defaults to true, so the Divider stays as XAML declares it unless a false is bound.
    /// </summary>
    public static readonly BindableProperty IsUnderLineVisibleProperty = BindableProperty.Create(
        nameof(IsUnderLineVisible),
        typeof(bool),
        typeof(YourProfileItemView),
        true,
        propertyChanged: IsUnderLineVisiblePropertyChanged);

    public YourProfileItemView()
    {
        InitializeComponent();
    }

    public string TitleText
    {
        get => GetValue(TitleTextProperty)?.ToString();
        set => SetValue(TitleTextProperty, value);
    }

    public bool IsUnderLineVisible
    {
        get => (bool)GetValue(IsUnderLineVisibleProperty);
        set => SetValue(IsUnderLineVisibleProperty, value);
    }

    static void TitleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (YourProfileItemView)bindable;
        // A null assignment is skipped, leaving the label's previous text in place.
        if (newValue != null)
        {
            control.Title.Text = newValue.ToString();
        }
    }

    static void IsUnderLineVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (YourProfileItemView)bindable;
        // The cast holds because the property is created with type bool.
        control.Divider.IsVisible = (bool)newValue;
    }
}
