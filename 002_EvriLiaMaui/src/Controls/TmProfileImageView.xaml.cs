/*
 * Shows a round profile picture in a MAUI content view, choosing between image bytes, an image
 * URL, a default image path and a font glyph drawn on a background ellipse. Bindable properties
 * carry these inputs, and their static change handlers set sizes, visibility, sources and styles
 * on the named child elements of the XAML. The ImageSource handler decides what to show. It yields
 * to a non-empty byte array and falls back on two static fields that every instance shares, which
 * the DefaultFontImage and DefaultImageSource handlers write. Taps run the bound Command at most
 * once per second.
 */
using Microsoft.Maui.Controls.Shapes;
using System.Windows.Input;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;

namespace EvriLia.Maui.Controls;

public partial class TmProfileImageView : ContentView
{
    /// <summary>
    /// Starts a day in the past so the first tap always passes the 1000 ms gap check in the tap
    /// handler.
    /// </summary>
    private DateTime lastClickCommand = DateTime.Now.AddDays(-1);

    /// <summary>
    /// Side length used until ImageSize changes, and also the threshold above which the glyph font
    /// is raised to 46.
    /// </summary>
    private const int DefaultImageSize = 50;

    /// <summary>
    /// Static, so one value is shared by all instances. The DefaultImageSource handler writes it,
    /// and the ImageSource handler reads it when the new source is empty.
    /// </summary>
    private static string defaultImageSource = string.Empty;

    /// <summary>
    /// Static and shared like the field above. The DefaultFontImage handler writes it, and when it
    /// is non-empty it is preferred over the default image for an empty ImageSource.
    /// </summary>
    private static string defaultFontImageSource = string.Empty;

    #region Dependency properties

    /// <summary>
    /// Control style.
    /// </summary>
    public static readonly BindableProperty ControlStyleProperty =
        BindableProperty.Create(
            nameof(ControlStyle),
            typeof(Microsoft.Maui.Controls.Style),
            typeof(TmProfileImageView),
            default(Microsoft.Maui.Controls.Style),
            BindingMode.OneWayToSource,
            propertyChanged: ControlStylePropertyChanged);

    /// <summary>
    /// Its change handler resizes the ellipse, label and image together and clips the image to a
    /// circle of the new size.
    /// </summary>
    public static BindableProperty ImageSizeProperty =
        BindableProperty.CreateAttached(
            "ImageSize",
            typeof(int),
            typeof(ContentView),
            DefaultImageSize,
            BindingMode.OneWay,
            propertyChanged: HandleImageSizePropertyChanged);

    public static BindableProperty ShowCameraProperty =
        BindableProperty.CreateAttached(
            "ShowCamera",
            typeof(bool),
            typeof(ContentView),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: HandleShowCameraPropertyChanged);

    public static BindableProperty FontImageProperty =
        BindableProperty.CreateAttached(
            "FontImage",
            typeof(string),
            typeof(ContentView),
            defaultValue: "",
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: HandleFontImagePropertyChanged);

    public static BindableProperty DefaultFontImageProperty =
        BindableProperty.CreateAttached(
            "DefaultFontImage",
            typeof(string),
            typeof(ContentView),
            defaultValue: "",
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: HandleDefaultFontImagePropertyChanged);

    public static readonly BindableProperty DefaultIconFontBkgEllipseProperty =
        BindableProperty.CreateAttached(
            nameof(DefaultIconFontBkgEllipse),
            typeof(Microsoft.Maui.Controls.Style),
            typeof(TmProfileImageView),
            default(Microsoft.Maui.Controls.Style),
            BindingMode.OneWayToSource,
            propertyChanged: DefaultIconFontBkgEllipsePropertyChanged);

    public static readonly BindableProperty DefaultIconFontStyleProperty =
        BindableProperty.CreateAttached(
            nameof(DefaultIconFontStyle),
            typeof(Microsoft.Maui.Controls.Style),
            typeof(TmProfileImageView),
            default(Microsoft.Maui.Controls.Style),
            BindingMode.OneWayToSource,
            propertyChanged: DefaultIconFontStylePropertyChanged);

    public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(
                nameof(Command),
                typeof(ICommand),
                typeof(TmProfileImageView),
                propertyChanged: OnCommandPropertyChanged);

    public static BindableProperty DefaultImageSourceProperty =
        BindableProperty.CreateAttached(
            "DefaultImageSource",
            typeof(string),
            typeof(TmProfileImageView),
            defaultValue: "",
            propertyChanged: HandleDefaultImagSourcePropertyChanged);

    /// <summary>
    /// While this holds any bytes, the image comes from them and changes to ImageSource are
    /// ignored.
    /// </summary>
    public static BindableProperty UpdateImageSourceByteArrayProperty =
        BindableProperty.CreateAttached(
            "UpdateImageSourceByteArray",
            typeof(byte[]),
            typeof(TmProfileImageView),
            null,
            propertyChanged: HandleUpdateImageSourceByteArrayPropertyChanged);

    /// <summary>
    /// Empty values fall back on the shared defaults, and only strings starting with "http" are
    /// assigned as the image source.
    /// </summary>
    public static BindableProperty ImageSourceProperty =
        BindableProperty.CreateAttached(
            "ImageSource",
            typeof(string),
            typeof(TmProfileImageView),
            defaultValue: "",
            propertyChanged: HandleImagSourcePropertyChanged);

    #endregion Dependency properties

    public TmProfileImageView()
    {
        InitializeComponent();
        // Binds the inner content to the control itself so the XAML can reach these properties,
        // while the view's own BindingContext stays whatever its parent supplies.
        Content.BindingContext = this;

        // Sizes are set here because the ImageSize change handler does not run for the property's
        // default value.
        DefaultIconBkgEllipseCtl.WidthRequest = DefaultImageSize;
        DefaultIconBkgEllipseCtl.HeightRequest = DefaultImageSize;

        DefaultIconLabelCtl.WidthRequest = DefaultImageSize;
        DefaultIconLabelCtl.HeightRequest = DefaultImageSize;

        ProfileImageCtl.WidthRequest = DefaultImageSize;
        ProfileImageCtl.HeightRequest = DefaultImageSize;
    }

    #region Properites

    public int ImageSize
    {
        get { return (int)GetValue(ImageSizeProperty); }
        set { SetValue(ImageSizeProperty, value); }
    }

    public bool ShowCamera
    {
        get { return (bool)GetValue(ShowCameraProperty); }
        set { SetValue(ShowCameraProperty, value); }
    }

    public string FontImage
    {
        get { return (string)GetValue(FontImageProperty); }
        set { SetValue(FontImageProperty, value); }
    }

    public string DefaultFontImage
    {
        get { return (string)GetValue(DefaultFontImageProperty); }
        set { SetValue(DefaultFontImageProperty, value); }
    }

    public ICommand Command
    {
        get { return (ICommand)GetValue(CommandProperty); }
        set { SetValue(CommandProperty, value); }
    }

    public string DefaultImageSource
    {
        get { return (string)GetValue(DefaultImageSourceProperty); }
        set { SetValue(DefaultImageSourceProperty, value); }
    }

    public byte[] UpdateImageSourceByteArray
    {
        get { return (byte[])GetValue(UpdateImageSourceByteArrayProperty); }
        set { SetValue(UpdateImageSourceByteArrayProperty, value); }
    }

    public string ImageSource
    {
        get { return (string)GetValue(ImageSourceProperty); }
        set { SetValue(ImageSourceProperty, value); }
    }

    #endregion Properites

    #region Static Methods

    private static void HandleImageSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmProfileImageView)bindable;
        int intValue = Convert.ToInt32(newValue);
        double doubleValue = Convert.ToDouble(newValue);

        control.DefaultIconBkgEllipseCtl.WidthRequest = intValue;
        control.DefaultIconBkgEllipseCtl.HeightRequest = intValue;

        control.DefaultIconLabelCtl.WidthRequest = intValue;
        control.DefaultIconLabelCtl.HeightRequest = intValue;

        control.ProfileImageCtl.HeightRequest = intValue;
        control.ProfileImageCtl.WidthRequest = intValue;

        // With ImageSize 80, the radius is 40, so the clip is an ellipse centred at (40, 40) with
        // both radii 40, a circle filling the 80 by 80 image.
        double radius = doubleValue / 2;

        control.ProfileImageCtl.Clip = new EllipseGeometry(new Microsoft.Maui.Graphics.Point(radius, radius), radius, radius);

        // Only raises the font size; a size of 50 or less leaves the label's current font size as
        // it is.
        if (Convert.ToInt32(newValue) > DefaultImageSize)
        {
            control.DefaultIconLabelCtl.FontSize = 46;
        }
    }

    private static void HandleShowCameraPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmProfileImageView)bindable;
        // The camera ellipse and its icon are always shown or hidden together.
        control.CameraEllipse.IsVisible = Convert.ToBoolean(newValue);
        control.IconCamera.IsVisible = Convert.ToBoolean(newValue);
    }

    private static void HandleFontImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmProfileImageView)bindable;

        // The glyph replaces the label text only for non-null values, but the background ellipse
        // is made visible in every case.
        string icon = newValue?.ToString();
        if (icon is not null)
        {
            control.DefaultIconLabelCtl.Text = icon;
        }

        control.DefaultIconBkgEllipseCtl.IsVisible = true;
    }

    private static void HandleDefaultFontImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Writes the shared static field, so the glyph applies to each instance on that instance's
        // next ImageSource change, not to views already showing something.
        defaultFontImageSource = (string)newValue;
    }

    private static void OnCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmProfileImageView)bindable;
        // Writes the new value back through the property setter.
        control.Command = (ICommand)newValue;
    }

    private static void HandleDefaultImagSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        _ = (TmProfileImageView)bindable;
        string defaultSource = newValue?.ToString();
        // Null or empty values are ignored, so once set, the shared default cannot be cleared
        // through this property.
        if (!string.IsNullOrEmpty(defaultSource))
        {
            defaultImageSource = defaultSource;
        }
    }

    private static void HandleUpdateImageSourceByteArrayPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmProfileImageView)bindable;
        byte[] pic = newValue as byte[];
        if (pic != null)
        {
            // The lambda creates a new MemoryStream over the same array each time the image source
            // asks for a stream.
            control.ProfileImageCtl.Source = Microsoft.Maui.Controls.ImageSource.FromStream(() => new System.IO.MemoryStream(pic));
        }

        // Made visible even when the new value is null, in which case the last source set stays in
        // place.
        control.ProfileImageCtl.IsVisible = true;
    }

    private static void HandleImagSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmProfileImageView)bindable;

        // Byte data takes priority: any non-empty array makes this handler return before touching
        // visibility or sources.
        if (control.UpdateImageSourceByteArray != null && control.UpdateImageSourceByteArray.Length > 0)
        {
            return;
        }

        // For an empty value the font glyph wins when both defaults are set, and the image is
        // hidden behind the glyph and ellipse.
        if (string.IsNullOrEmpty(newValue?.ToString()) && !string.IsNullOrEmpty(defaultFontImageSource))
        {
            control.DefaultIconLabelCtl.Text = defaultFontImageSource;
            control.DefaultIconLabelCtl.IsVisible = true;
            control.DefaultIconBkgEllipseCtl.IsVisible = true;
            control.ProfileImageCtl.IsVisible = false;
        }
        else if (string.IsNullOrEmpty(newValue?.ToString()) && !string.IsNullOrEmpty(defaultImageSource))
        {
            // Sets the default path and shows the image without changing the visibility of the
            // glyph label or its ellipse.
            control.ProfileImageCtl.Source = defaultImageSource;
            control.ProfileImageCtl.IsVisible = true;
        }
        else if (!string.IsNullOrEmpty(newValue?.ToString()))
        {
            try
            {
                // A real source hides the glyph and its ellipse before the image is shown.
                control.DefaultIconLabelCtl.IsVisible = false;
                control.DefaultIconBkgEllipseCtl.IsVisible = false;

                // Only strings beginning with "http" are loaded. Other non-empty strings still
                // hide the glyph and show the image with whatever source it had before.
                if (((string)newValue).StartsWith("http"))
                {
                    control.ProfileImageCtl.Source = newValue.ToString();
                }

                control.ProfileImageCtl.IsVisible = true;
            }
            catch (Exception ex)
            {
                // Exceptions are written to the log service resolved through ServiceHelper rather
                // than rethrown.
                var logService = ServiceHelper.GetService<ILogService>();
                logService.ConsoleWriteLineDebug(ex);
            }
        }
    }

    #endregion Static Methods

    private void TapGestureRecognizer_OnTapped(object sender, TappedEventArgs e)
    {
        // CanExecute is asked with a null parameter, matching the null passed to Execute.
        if (Command != null && Command.CanExecute(null))
        {
            // Disable Button For X seconds.
            if ((DateTime.Now - lastClickCommand).TotalMilliseconds > 1000)
            {
                Command.Execute(null);
                // Disabling the view also blocks further taps until the one-shot timer re-enables
                // it after one second.
                IsEnabled = false;
                Dispatcher.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    IsEnabled = true;
                    return false; // False = no more firings of the timer
                });
            }
            // Updated on every tap that passes CanExecute, including ignored ones, so steady rapid
            // tapping keeps the command from running.
            lastClickCommand = DateTime.Now;
        }
    }

    #region Style Dependency Properties

    public Microsoft.Maui.Controls.Style ControlStyle
    {
        get { return (Microsoft.Maui.Controls.Style)GetValue(ControlStyleProperty); }
        set { SetValue(ControlStyleProperty, value); }
    }

    /// <summary>
    /// Control style changed.
    /// </summary>
    /// <param name="bindable">Bindable.</param>
    /// <param name="oldValue">Old value.</param>
    /// <param name="newValue">New value.</param>
    private static void ControlStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmProfileImageView)bindable;

        // Applies the style to the element named TmProfileImageViewCtl in the XAML, not to this
        // view itself.
        control.TmProfileImageViewCtl.Style = (Microsoft.Maui.Controls.Style)newValue;
    }

    public Microsoft.Maui.Controls.Style DefaultIconFontBkgEllipse
    {
        get { return (Microsoft.Maui.Controls.Style)GetValue(DefaultIconFontBkgEllipseProperty); }
        set { SetValue(DefaultIconFontBkgEllipseProperty, value); }
    }

    /// <summary>
    /// DefaultIconFontBkgEllipse changed.
    /// </summary>
    /// <param name="bindable">Bindable.</param>
    /// <param name="oldValue">Old value.</param>
    /// <param name="newValue">New value.</param>
    private static void DefaultIconFontBkgEllipsePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmProfileImageView)bindable;

        // Skips the assignment when the ellipse element is not available.
        if (control.DefaultIconBkgEllipseCtl != null)
        {
            control.DefaultIconBkgEllipseCtl.Style = (Microsoft.Maui.Controls.Style)newValue;
        }
    }

    public Microsoft.Maui.Controls.Style DefaultIconFontStyle
    {
        get { return (Microsoft.Maui.Controls.Style)GetValue(DefaultIconFontStyleProperty); }
        set { SetValue(DefaultIconFontStyleProperty, value); }
    }

    /// <summary>
    /// DefaultIconFontStyle changed.
    /// </summary>
    /// <param name="bindable">Bindable.</param>
    /// <param name="oldValue">Old value.</param>
    /// <param name="newValue">New value.</param>
    private static void DefaultIconFontStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmProfileImageView)bindable;

        // Applies the style to the glyph label, which also receives the text from FontImage or the
        // shared default glyph.
        control.DefaultIconLabelCtl.Style = (Microsoft.Maui.Controls.Style)newValue;
    }

    #endregion Style Dependency Properties
}
