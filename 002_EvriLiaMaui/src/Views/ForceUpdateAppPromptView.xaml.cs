/*
 * A full-page prompt that sends the user to the app store to update. Public bindable properties
 * push their values straight into named elements from the XAML through property-changed callbacks,
 * so the page keeps no state of its own. The constructor picks the store artwork by app type. Both
 * the button and a tap gesture open the store in the same way.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui.Controls.Shapes;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Services;
using EvriLia.Shared;

namespace EvriLia.Maui.Views;

public partial class ForceUpdateAppPromptView : BaseContentPage
{
    /// <summary>
    /// Defaults to empty, and the callback runs only when the value changes. Until a caller sets a
    /// non-empty title, the label keeps whatever text the XAML gives it.
    /// </summary>
    public static readonly BindableProperty TitleTextProperty =
        BindableProperty.Create(
            nameof(TitleText),
            typeof(string),
            typeof(Label),
            string.Empty,
            propertyChanged: TitleTextPropertyChanged);

    public static readonly BindableProperty SubTitleTextProperty =
        BindableProperty.Create(
            nameof(SubTitleText),
            typeof(string),
            typeof(Label),
            string.Empty,
            propertyChanged: SubTitleTextPropertyChanged);
    
    public static readonly BindableProperty ButtonTextProperty =
        BindableProperty.Create(
            nameof(ButtonText),
            typeof(string),
            typeof(TmButton),
            string.Empty,
            propertyChanged: ButtonTextPropertyChanged);
    
    /// <summary>
    /// Defaults to true. Setting it to true again leaves the image as the XAML declared it, because
    /// the callback does not run.
    /// </summary>
    public static readonly BindableProperty ImageVisibleProperty =
        BindableProperty.Create(
            nameof(ImageVisible),
            typeof(bool),
            typeof(Image),
            true,
            propertyChanged: ImageVisiblePropertyChanged);

    public static readonly BindableProperty AppTitleVisibleProperty =
        BindableProperty.Create(
            nameof(AppTitleVisible),
            typeof(bool),
            typeof(Label),
            true,
            propertyChanged: ApplicationTitleLabelPropertyChanged);
    
    /// <summary>
    /// Holds the source for Image2, the second image, which is separate from the store artwork that
    /// the constructor sets on Image.
    /// </summary>
    public static readonly BindableProperty CustomImageProperty =
        BindableProperty.Create(
            nameof(BottomImage),
            typeof(ImageSource),
            typeof(Image),
            null,
            propertyChanged: BottomImageChanged);



    [SuppressMessage("Usage", "CA2214:Do not call overridable methods in constructors", Justification = "Necessary for framework")]
    public ForceUpdateAppPromptView()
    {
        // Must run first, because Image and the other named elements are only created here;
        // touching them earlier would throw.
        InitializeComponent();

        // ZetaJuga builds get their own store badge; every other app type falls back to the shared
        // one.
        if (BramezoGlobals.AppSettings.AppType == Shared.Models.AppType.ZetaJuga)
        {
            Image.Source = "tm_appstore_brivano";
        }
        else
        {
            Image.Source = "tm_appstore";
        }
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        // A fresh OpenAppStore is made on each click, so nothing carries over between presses.
        var appStore = new OpenAppStore();
        appStore.GotoAppStore();
    }

    public string TitleText
    {
        get => (string)GetValue(TitleTextProperty);
        set => SetValue(TitleTextProperty, value);
    }

    /// <summary>
    /// Converts a null new value to an empty string, so the label never gets a null Text.
    /// </summary>
    private static void TitleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((ForceUpdateAppPromptView)bindable).TheTitle.Text = newValue?.ToString() ?? string.Empty;
    }

    public string SubTitleText
    {
        get => (string)GetValue(SubTitleTextProperty);
        set => SetValue(SubTitleTextProperty, value);
    }

    private static void SubTitleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((ForceUpdateAppPromptView)bindable).SubTitle.Text = newValue?.ToString() ?? string.Empty;
    }

    public string ButtonText
    {
        get => (string)GetValue(ButtonTextProperty);
        set => SetValue(ButtonTextProperty, value);
    }

    private static void ButtonTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((ForceUpdateAppPromptView)bindable).AppStoreButton.TitleText = newValue?.ToString() ?? string.Empty;
    }

    public bool ImageVisible
    {
        get => (bool)GetValue(ImageVisibleProperty);
        set => SetValue(ImageVisibleProperty, value);
    }

    public ImageSource BottomImage
    {
        get => (ImageSource)GetValue(CustomImageProperty);
        set => SetValue(CustomImageProperty, value);
    }


    public bool AppTitleVisible
    {
        get => (bool)GetValue(AppTitleVisibleProperty);
        set => SetValue(AppTitleVisibleProperty, value);
    }


    /// <summary>
    /// The unboxing cast is valid because the property is declared as bool, so newValue is always a
    /// boxed bool.
    /// </summary>
    private static void ImageVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((ForceUpdateAppPromptView)bindable).Image.IsVisible = (bool)newValue;
    }

    private static void ApplicationTitleLabelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((ForceUpdateAppPromptView)bindable).ApplicationTitleLabel.IsVisible = (bool)newValue;
    }
    /// <summary>
    /// A null value clears Image2's source, leaving that image blank.
    /// </summary>
    private static void BottomImageChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((ForceUpdateAppPromptView)bindable).Image2.Source = (ImageSource)newValue;
    }
    
    /// <summary>
    /// Does the same as the button handler, so tapping the tagged element also opens the store.
    /// </summary>
    private void TapGestureRecognizer_OnTapped(object sender, TappedEventArgs e)
    {
        var appStore = new OpenAppStore();
        appStore.GotoAppStore();
    }
}
